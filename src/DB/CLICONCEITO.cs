/*
 * SQLite lookup row with a DESCRICAO of up to 60 characters; CLIENTE and CLIENTE_PND look it up by
 * ID_CLICONCEITO.
 */
using System;
using SQLite;

namespace commerce.DB
{
    public class CLICONCEITO : SQLiteObject
    {
        [PrimaryKey]
        public System.Guid CLICONCEITO_ID { get; set; }
        [MaxLength(60)]
        public string DESCRICAO { get; set; }
    }
}
