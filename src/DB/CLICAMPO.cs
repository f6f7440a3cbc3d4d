/*
 * SQLite row holding a NOME of at most 60 characters and an ID_TPCAMPO link, keyed by its own
 * Guid.
 */
using System;
using SQLite;
namespace commerce.DB
{
    public class CLICAMPO : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLICAMPO_ID { get; set; }

        public Guid ID_TPCAMPO { get; set; }

        [MaxLength(60)]
        public string NOME { get; set; }


    }
}
