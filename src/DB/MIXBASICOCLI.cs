/*
 * SQLite-net table keyed by a Guid that holds ID_CLIENTE and ID_MIXBASICO Guids plus an integer
 * ATINGIDO.
 */
using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class MIXBASICOCLI : SQLiteObject
    {
        [PrimaryKey]
        public Guid MIXBASICOCLI_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public Guid ID_MIXBASICO { get; set; }

        public int ATINGIDO { get; set; }
    }
}
