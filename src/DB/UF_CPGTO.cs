/*
 * SQLite row keyed by UFCPGTO_ID that ties an ID_UF to ID_COND_PGTO, ID_TABPRECO and ID_ESTOQUELOC
 * keys, with a HABILITADA flag.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class UF_CPGTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid UFCPGTO_ID { get; set; }

        public Guid ID_UF { get; set; }
        public Guid ID_COND_PGTO { get; set; }
        public Guid ID_TABPRECO { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public bool HABILITADA { get; set; }
    }
}
