/*
 * Maps a row pairing two REPRES ids with a stock location id, under its own Guid key.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class REPBLQREPRES : SQLiteObject
    {
        [PrimaryKey]
        public Guid REPBLQREPRES_ID { get; set; }

        public Guid ID_REPRES1 { get; set; }

        public Guid ID_REPRES2 { get; set; }

        public Guid ID_ESTOQUELOC { get; set; }
    }
}
