using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Banner of the main page; its image file is named after BANNER_ID. A banner with ID_KIT
    /// opens that promotional kit, one with ID_MARCA belongs to that brand.
    /// </summary>
    public class BANNER : SQLiteObject
    {
        [PrimaryKey]
        public Guid BANNER_ID { get; set; }
        public Guid ID_KIT { get; set; }
        public Guid ID_MARCA { get; set; }
        public int ORDEM { get; set; }
        [MaxLength(500)]
        public string LINK { get; set; }
    }
}
