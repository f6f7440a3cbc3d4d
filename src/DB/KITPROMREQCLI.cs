/*
 * Maps a SQLite join row that pairs ID_KITPROM with ID_CLIENTE; unlike KITPROMCLI, it carries no
 * quantities.
 */
using SQLite;
using System;

namespace commerce.DB
{
    public class KITPROMREQCLI : SQLiteObject
    {
        [PrimaryKey]
        public Guid KITPROMREQCLI_ID { get; set; }

        public Guid ID_KITPROM { get; set; }
        public Guid ID_CLIENTE { get; set; }
    }
};
