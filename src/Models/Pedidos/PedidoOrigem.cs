/*
 * Two fixed Guid identifiers, Pedido and Orcamento, built from 1 and 2 through the ToGuid
 * extension.
 */
using System;
using commerce.DB;
using Nextdata.Extensions;

namespace commerce.Models.Pedidos
{
    public static class PedidoOrigem
    {
		public static readonly Guid Pedido = 1.ToGuid();
		public static readonly Guid Orcamento = 2.ToGuid();        
    }
}
