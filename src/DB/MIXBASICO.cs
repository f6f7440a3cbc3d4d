/*
 * SQLite-net table keyed by a Guid, with four Guid references, an integer META and a DESCRICAO
 * text declared with MaxLength 60.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace commerce.DB
{
    public class MIXBASICO : SQLiteObject
    {
        [PrimaryKey]
        public Guid MIXBASICO_ID { get; set; }
        public Guid ID_RAMOATIVIDADE { get; set; }

        public Guid ID_REPRES { get; set; }

        public Guid ID_PRODGRUPO { get; set; }

        public Guid ID_PRODSUBGRUPO { get; set; }

        public int META { get; set; }

        [MaxLength(60)]
        public string DESCRICAO { get; set; }
    }
}
