/*
 * SQLite-net table keyed by PEDRESPOSTA_ID that stores a RESPOSTA text against an ID_PEDPERGUNTA,
 * along with ID_PEDIDO, ID_CLIENTE and ID_ORCAMENTO Guids; ORCRESPOSTA inherits all of these
 * columns.
 */
using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    public class PEDRESPOSTA : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDRESPOSTA_ID { get; set; }

        public Guid ID_PEDIDO { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public Guid ID_PEDPERGUNTA { get; set; }

        [MaxLength(500)]
        public string RESPOSTA { get; set; }

        public Guid ID_ORCAMENTO { get; set; }
    }
}
