/*
 * Row linking an ID_CLIENTE to an ID_REPRES with a DT_PED date; ID_CLIENTE is indexed for lookups
 * by that column.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class CLIREPRES : SQLiteObject
    {
        [PrimaryKey]
        public Guid CLIREPRES_ID { get; set; }

        [Indexed]
        public Guid ID_CLIENTE { get; set; }

        public Guid ID_REPRES { get; set; }

        public DateTime DT_PED { get; set; }
    }
}
