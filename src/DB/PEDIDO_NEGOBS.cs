using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Rules for a lost-sale reason: photos needed, days without orders and GPS check.
    /// </summary>
    public class PEDIDO_NEGOBS : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDIDONEGOBS_ID { get; set; }

        public int TIPO { get; set; }

        public int LOCAL { get; set; }

        //foto obrigatoria
        public int MINFOTOS { get; set; }

        //nao fazer pedido a em minimo tantos dias
        public int MINDIASPED { get; set; }

        // A posição GPS do cliente deve estar dentro da área definida
        public bool VALIDALOCGPS { get; set; }

        /// <summary>
        /// Only 20 characters, much shorter than the other OBS columns.
        /// </summary>
        [MaxLength(20)]
        public string OBS { get; set; }
    }
}
