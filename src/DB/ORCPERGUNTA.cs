/*
 * SQLite-net table keyed by a Guid that stores one PERGUNTA text declared MaxLength 500.
 */
using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class ORCPERGUNTA : SQLiteObject
    {
        [PrimaryKey]
        public Guid ORCPERGUNTA_ID { get; set; }

        [MaxLength(500)]
        public string PERGUNTA { get; set; }
    }
}
