using SQLite;
using System;

namespace commerce.DB
{
    /// <summary>
    /// Link row tying one product subgroup to one business sector.
    /// </summary>
    public class PRDSUBGRATIV : SQLiteObject
    {
        [SQLite.PrimaryKey]
        public Guid PRDSUBGRATIV_ID { get; set; }
        public Guid ID_PRODSUBGRUPO { get; set; }
        public Guid ID_RAMOATIVIDADE { get; set; }
    }
}
