/*
 * Maps a SQLite row that joins ID_FAVORITO to ID_PRODUTO. Both columns are indexed, so lookups
 * from either side can use an index.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class FAVORITO_PRODUTO : SQLiteObject
    {
        [PrimaryKey]
        public Guid FAVORITO_PRODUTO_ID { get; set; }

        [Indexed]
        public Guid ID_FAVORITO { get; set; }

        [Indexed]
        public Guid ID_PRODUTO { get; set; }
    }
};
