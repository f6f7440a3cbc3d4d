/*
 * Maps a SQLite row that ties an ID_MARCA to an ID_ESTOQUELOC and an ID_UF, plus a CIDADE text
 * with no length cap.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class MARCABLOQESTLOCUF : SQLiteObject
    {
        [PrimaryKey]
        public Guid MARCABLOQESTLOCUF_ID { get; set; }
        public Guid ID_MARCA { get; set; }
        public Guid ID_ESTOQUELOC { get; set; }
        public Guid ID_UF { get; set; }
        public String CIDADE { get; set; }
    }
};
