/*
 * Maps a SQLite table of rows that give an ID_PRODUTO a decimal QNTMIN, keyed by PRODFOCO_ID.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class PRODFOCO : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODFOCO_ID { get; set; }
        public Guid ID_PRODUTO { get; set; }
        public decimal QNTMIN { get; set; }
    }
}
