/*
 * Maps a SQLite table that gives an ID_PRODGRUPO and ID_ESTOQUELOC pair two decimal amounts,
 * PEDMIN and PEDMININI, in a row keyed by its own Guid.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRDGRPESTLOC : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRDGRPESTLOC_ID { get; set; }
        public Guid ID_PRODGRUPO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public decimal PEDMIN { get; set; }
        public decimal PEDMININI { get; set; }
    }
}
