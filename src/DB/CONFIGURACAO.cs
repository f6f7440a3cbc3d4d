using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Configuration of the device's seller: id_vendedor is the seller's numeric code.
    /// </summary>
    public class CONFIGURACAO : SQLiteObject
    {
        [PrimaryKey]
        public Guid CONFIGURACAO_ID { get; set; }
        public long id_vendedor { get; set; }
    }
}
