/*
 * SQLite-net table keyed by PORTADOR_ID that holds an ID_REPRES, three decimals (FATOR, DESCLIQ
 * and DESCIPI), a CODIGO declared MaxLength 12 and a DESCRICAO declared MaxLength 30.
 */
using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class PORTADOR : SQLiteObject
    {
        [PrimaryKey]
        public Guid PORTADOR_ID { get; set; }

        public Guid ID_REPRES { get; set; }

        public decimal FATOR { get; set; }

        public decimal DESCLIQ { get; set; }

        public decimal DESCIPI { get; set; }

        [MaxLength(12)]
        public string CODIGO { get; set; }

        [MaxLength(30)]
        public string DESCRICAO { get; set; }

    }
}
