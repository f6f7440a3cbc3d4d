/*
 * Maps a SQLite row that links ID_KITPROM and ID_CLIENTE with decimal MEDIA and QUANTIDADE for
 * that pair. Nothing in the mapping makes the pair unique.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMCLI : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMCLI_ID { get; set; }

        public Guid ID_KITPROM { get; set; }
        public Guid ID_CLIENTE { get; set; }
        public decimal MEDIA { get; set; }
        public decimal QUANTIDADE { get; set; }
    }
};
