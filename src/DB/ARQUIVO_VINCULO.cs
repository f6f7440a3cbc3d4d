using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// File kept on the device because a record refers to it (ID_ARQUIVO names the file).
    /// </summary>
    public class ARQUIVO_VINCULO : SQLiteObject
    {
        [PrimaryKey]
        public Guid ARQUIVO_VINCULO_ID { get; set; }
        public Guid ID_ARQUIVO { get; set; }
    }
}
