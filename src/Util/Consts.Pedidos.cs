namespace commerce.Util
{
    public static partial class Consts
    {
        public static partial class Sql
        {
            /// <summary>
            /// The order list (PedidoGeral rows) over the local orders (PEDIDO, TIPO_PEDIDO 1), the
            /// earlier ones (PEDIDO_ANT, 2), the pending ones (PEDIDO_PND, 3) and the quotes (ORCAMENT,
            /// 4), with client and holding names. Parameters: ?1 the user (seller or supervisor), ?2
            /// the order type, ?3 the device (list) or the order id (one order).
            /// </summary>
            public static class CompactPedidoGeralQueryBuilder
            {
                private const string Colunas = " AS TIPO_PEDIDO, P.PEDIDO_ID AS ID_PEDIDO, P.ID_VENDEDOR, P.ID_SUPERVISOR, P.ID_TPPEDIDOSTATUS, P.__ATTRIB__ AS ATTRIB, P.DATA, P.DATA_FAT, P.CODIGO, P.ID_CLIENTE,"
                    + " IFNULL(C.NOME, P.NOMECLIENTE) AS CLIENTE_NOME, IFNULL(C.RSOCIAL, P.RSOCIALCLIENTE) AS CLIENTE_RSOCIAL, C.ID_HOLDING AS ID_CLIENTE_HOLDING, H.NOME AS CLIENTE_HOLDING,"
                    + " P.VALOR_TOTAL, P.PODEEDITAR, P.PAGAMENTO_GATEWAY, P.PEDIDO_B2B, P.KMSDEVICESERIAL FROM ";
                private const string Juncoes = " P LEFT JOIN CLIENTE C ON C.CLIENTE_ID = P.ID_CLIENTE LEFT JOIN HOLDING H ON H.HOLDING_ID = C.ID_HOLDING";
                private const string Vazio = "'00000000-0000-0000-0000-000000000000'";
                /// <summary>Orders of the user: as seller, as supervisor, or with no seller.</summary>
                private const string DoUsuario = "(IFNULL(PG.ID_VENDEDOR, " + Vazio + ") IN (?1, " + Vazio + ") OR PG.ID_SUPERVISOR = ?1)";

                public const string CompactPedidoGeral__Base = "SELECT * FROM (SELECT 1" + Colunas + "PEDIDO" + Juncoes
                    + " UNION ALL SELECT 2" + Colunas + "PEDIDO_ANT" + Juncoes
                    + " UNION ALL SELECT 3" + Colunas + "PEDIDO_PND" + Juncoes
                    + " UNION ALL SELECT 4" + Colunas + "ORCAMENT" + Juncoes + ") PG";
                public const string CompactPedidoGeral__Completo = CompactPedidoGeral__Base;
                /// <summary>{0} the base, {1} the condition, {2} the ordering.</summary>
                public const string CompactPedidoGeral__BaseComWhereEstruturado = "{0} WHERE {1}{2}";
                /// <summary>The user's orders, quotes left out.</summary>
                public const string CompactPedidoGeral__ConditionDefault = "PG.TIPO_PEDIDO < 4 AND " + DoUsuario;
                /// <summary>Telesales allowed to approve discounts also see every quote.</summary>
                public const string CompactPedidoGeral__ConditionCondicaoOrcamentoTelevendas = " OR PG.TIPO_PEDIDO = 4";
                /// <summary>Telesales without that permission also see their own quotes.</summary>
                public const string CompactPedidoGeral__ConditionOrcamentoTelevendasSemPermissao = " OR (PG.TIPO_PEDIDO = 4 AND " + DoUsuario + ")";
                public const string CompactPedidoGeral__OrdenamentoDefault = " ORDER BY PG.DATA DESC";
                public const string CompactPedidoGeral__TipoPedido = CompactPedidoGeral__Base + " WHERE PG.TIPO_PEDIDO = ?2";
                public const string CompactPedidoGeral__TipoPedidoOrcamento = CompactPedidoGeral__TipoPedido;
                /// <summary>The user's orders and those of the sellers the user supervises.</summary>
                public const string CompactPedidoGeral__SupervisorComSubordinados = " AND " + DoUsuario;
                public const string CompactPedidoGeral__SupervisorOrcamento = CompactPedidoGeral__SupervisorComSubordinados;
                /// <summary>Local orders and quotes only when taken on this device (or with no device recorded).</summary>
                public const string CompactPedidoGeral__TipoPedidoPedidoEOrcamentoParaDevice = " AND (PG.TIPO_PEDIDO NOT IN (1, 4) OR IFNULL(PG.KMSDEVICESERIAL, '') IN ('', ?3))";
                public const string CompactPedidoGeral__PorId = " WHERE PG.ID_PEDIDO = ?3";
                public const string CompactPedidoGeral__OrcamentoPorId = " AND PG.ID_PEDIDO = ?3";
                public const string CompactPedidoGeral__end = ";";
            }
        }
    }
}
