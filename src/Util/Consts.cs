using System;

namespace commerce.Util
{
    /// <summary>
    /// Keys, formats and SQL shared by the order list, the payment link and the reports.
    /// </summary>
    public static partial class Consts
    {
        public const string ISO_DATE_TIME = "yyyy-MM-ddTHH:mm:ss";
        public const string cSingleDecimalPlace = "0.0";
        public const string cfgRelatoriosServidor = nameof(cfgRelatoriosServidor);
        public const string cfgDBrelat = nameof(cfgDBrelat);
        /// <summary>
        /// A type of the entity namespace, where RELAT.TAB_FILT names the filter table.
        /// </summary>
        public static readonly Type C_Administrador_De = typeof(DB.RELAT);

        public static class Data
        {
            public static class PedidoGeral
            {
                /// <summary>
                /// The order list is cached, and refreshed, under the name of its property.
                /// </summary>
                public const string PEDIDO_GERAL = "DataSource";
                public const string LOCK_PEDIDO_GERAL = nameof(LOCK_PEDIDO_GERAL);
            }
        }

        public static partial class Sql
        {
            /// <summary>
            /// Item count of one order; the parameter is the order id.
            /// </summary>
            public static class PedidoItens
            {
                public const string CountItensPedido = "SELECT COUNT(*) FROM PEDIDO_PRODUTO WHERE ID_PEDIDO = ?";
                public const string CountItensPedidoAnt = "SELECT COUNT(*) FROM PEDIDO_PRODUTO_ANT WHERE ID_PEDIDO = ?";
                public const string CountItensPedidoPnd = "SELECT COUNT(*) FROM PEDIDO_PRODUTO_PND WHERE ID_PEDIDO = ?";
                public const string CountItensOrcamento = "SELECT COUNT(*) FROM ORCAMENT_PRODUTO WHERE ID_PEDIDO = ?";
            }
        }
    }
}
