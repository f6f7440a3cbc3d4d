/*
 * Maps a SQLite row keyed by a Guid with a DATAREG date, a TITULO text with no length cap and an
 * integer TIPO.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class FAVORITO : SQLiteObject
    {
        [PrimaryKey]
        public Guid FAVORITO_ID { get; set; }
        public DateTime DATAREG { get; set; }
        public String TITULO { get; set; }
        public int TIPO { get; set; }
    }
};
