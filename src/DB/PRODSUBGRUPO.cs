/*
 * Maps a SQLite table of rows, each under an ID_PRODGRUPO and with its own ID_REPRES. Every row
 * also holds an integer REQOUTROSUB, a DESCRICAO, an ORDEM and a LIBERAKITFECHADO flag, as
 * PRODGRUPO does.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODSUBGRUPO : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRODSUBGRUPO_ID { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        public Guid ID_REPRES { get; set; }
        public int REQOUTROSUB { get; set; }
        [SQLite.MaxLength(100)]
        public string DESCRICAO { get; set; }
        public int ORDEM { get; set; }
        public bool LIBERAKITFECHADO { get; set; }
    }
}
