/*
 * SQLite row with a DESCRICAO of up to 40 and a VALOR of up to 500 characters; unlike the other
 * tables here, it does not derive from SQLiteObject.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class USERCONFIG
    {
        [PrimaryKey, AutoIncrement]
        public Guid USERCONFIG_ID { get; set; }

        [MaxLength(40)]
        public string DESCRICAO { get; set; }
        [MaxLength(500)]
        public string VALOR { get; set; }
    }
}
