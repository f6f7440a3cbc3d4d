/*
 * SQLite-net table keyed by ORCCPGTO_ID that combines four Guid references (ID_COND_PGTO,
 * ID_TABPRECO, ID_ESTOQUELOC, ID_PRODGRUPO) with a HABILITADA flag.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class ORC_CPGTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid ORCCPGTO_ID { get; set; }

        public Guid ID_COND_PGTO { get; set; }

        public Guid ID_TABPRECO { get; set; }

        public Guid ID_ESTOQUELOC { get; set; }

        public Guid ID_PRODGRUPO { get; set; }

        public bool HABILITADA { get; set; }
    }
}
