namespace commerce.Services.Messages
{
    using System;
    using System.Collections.Generic;
    using commerce.DB;
    using commerce.Infrastructure;
    using commerce.ViewModels.Pedidos;

    /// <summary>
    /// Public fields rather than properties; serializers and callers read them directly.
    /// </summary>
    public class B2BPedido
    {
        public List<PedidoGeral>
        PEDIDO_GERAL;
        public List<ORCAMENT>
        ORCAMENTOS;
        /// <summary>
        /// Positional tuple, so the item order is part of the message contract and must not be
        /// changed.
        /// </summary>
        public List<Tuple<
           string, string, // SincMobile, SincDesktopDB
           string, decimal, decimal, decimal, string, // DTEMISOR, QTCOTADA, VLUNITORI, VLUNITAJU, VLTOTALORCAMENTO, STATUS, 
           decimal, decimal, decimal, string, string, string, string, // VLDESCONTOS, VLOUTROSPESOS, VLFRETE, OBSFRETE, OBSORCA, VENDEDORID, , , 
           int, int, Guid, string, Guid> // ORCAMENTOID, DESCRICAOITEM?, ITEMID
            >
        ORCAMENTOS_PRODUTOS;
    }
}
