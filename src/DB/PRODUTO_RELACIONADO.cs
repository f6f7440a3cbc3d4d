using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Product related to a parent product; Database.Startup checks this table's integrity.
    /// </summary>
    public class PRODUTO_RELACIONADO : SQLiteObject
    {
        [PrimaryKey]
        public Guid PRODUTO_RELACIONADO_ID { get; set; }
        [Indexed]
        public Guid PARENT_PRODUTO_ID { get; set; }
        public Guid FILHO_PRODUTO_ID { get; set; }
    }
}
