/*
 * Maps one client's place on a route: the ROTA id, the client id and an ORDEM position.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class ROTACLI : SQLiteObject
    {
        [PrimaryKey]
        public Guid ROTACLI_ID { get; set; }

        public Guid ID_ROTA { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public int ORDEM { get; set; }
    }
}
