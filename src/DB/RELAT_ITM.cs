/*
 * Maps one report value row, linked to its RELAT by ID_RELAT and to a filter and grouping by Guid,
 * with text of up to 500 characters.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class RELAT_ITM : SQLiteObject
    {
        [PrimaryKey]
        public Guid RELAT_ITM_ID { get; set; }

        public Guid ID_RELAT { get; set; }

        public Guid ID_FILT { get; set; }

        public Guid ID_AGRP { get; set; }

        [MaxLength(500)]
        public string VALOR { get; set; }
    }
}
