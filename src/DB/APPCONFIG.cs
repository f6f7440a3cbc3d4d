using System;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Setting of this installation of the app (AppConfig), kept only on the device.
    /// </summary>
    public class APPCONFIG
    {
        [PrimaryKey, AutoIncrement]
        public Guid APPCONFIG_ID { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }
        [MaxLength(500)]
        public string VALOR { get; set; }
    }
}
