/*
 * SQLite-net table keyed by a Guid that holds one PERGUNTA text declared MaxLength 500.
 */
using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class PEDPERGUNTA : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDPERGUNTA_ID { get; set; }

        [MaxLength(500)]
        public string PERGUNTA { get; set; }
    }
}
