using commerce.Resources;
using commerce.Util;
using System;
using Xamarin.Forms;
using SQLite;

namespace commerce.DB
{
    /// <summary>
    /// Lost-sale record for a client; ID_PEDIDONEGOBS selects the PEDIDO_NEGOBS rule that applies.
    /// </summary>
    public class PEDIDO_NEG : SQLiteObject
    {
        [PrimaryKey]
        public Guid PEDIDO_NEG_ID { get; set; }

        public Guid ID_CLIENTE { get; set; }

        public DateTime DATA { get; set; }

        public Guid ID_PEDIDONEGOBS { get; set; }

        /// <summary>
        /// Coordenada no mapa onde o pedido for inserido
        /// </summary>
        public double LATITUDE { get; set; }

        /// <summary>
        /// Coordenada no mapa onde o pedido for inserido
        /// </summary>
        public double LONGITUDE { get; set; }

        /// <summary>
        /// Precisão do local, se mais de 100 metros de distancia será tolerado até 20% do projetado.
        /// </summary>
        public double LATLONGPREC { get; set; }

        /// <summary>
        /// Caso este pedido de negativação tenha sido gerado a partir de uma Visita Agendada
        /// receberá o ID_VISITA_AGENDADA correspondente.
        /// </summary>
        public Guid ID_VISITA_AGENDADA { get; set; }

        /// <summary>
        /// Free-text reason, up to 500 characters.
        /// </summary>
        [MaxLength(500)]
        public string MOTIVO { get; set; }
    }
}
