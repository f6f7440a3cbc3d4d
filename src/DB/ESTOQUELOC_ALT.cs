/*
 * Maps a SQLite row that pairs two ESTOQUELOC ids, indexed on ID_ESTOQUELOC so lookups that start
 * from that id can use the index.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class ESTOQUELOC_ALT : SQLiteObject
    {
        [PrimaryKey]
        public Guid ESTOQUELOCALT_ID { get; set; }

        [Indexed]
        public Guid ID_ESTOQUELOC { get; set; }
        public Guid ID_ESTOQUELOCALT { get; set; }
    }
};
