/*
 * Maps a SQLite table of entries for an ID_PRODUTO, each holding a decimal QUANTIDADE and a
 * DESCRICAO of up to 50 characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODEMB : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODEMB_ID { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public decimal QUANTIDADE { get; set; }
        [MaxLength(50)]
        public string DESCRICAO { get; set; }
    }
}
