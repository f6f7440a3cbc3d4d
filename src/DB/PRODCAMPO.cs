/*
 * Maps a SQLite table of named fields, each with an ID_TPCAMPO reference and a NOME of up to 60
 * characters.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODCAMPO : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODCAMPO_ID { get; set; }
        public Guid ID_TPCAMPO { get; set; }
        [MaxLength(60)]        
        public string NOME { get; set; }
    }
}
