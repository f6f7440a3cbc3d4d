using System;
using System.Linq;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.SQLite;
using commerce.Models.Pedidos;
using commerce.Pages.Clientes;
using commerce.Pages.Pedidos;
using commerce.Resources;
using commerce.Services;
using commerce.ViewModels.Rotas;
using Nextdata.Extensions;
using Xamarin.Forms;

namespace commerce.ViewModels.Pedidos
{
    /// <summary>
    /// The order list's actions on orders and quotes: start one, reopen one not yet sent, delete
    /// one and send the deletion.
    /// </summary>
    internal static class SendToServer
    {
        /// <summary>
        /// The client is picked from the client list and the order opens for it; null when no
        /// client was picked.
        /// </summary>
        internal static async Task<ReturnMessage> CriarPedidoNovo(bool orcamento)
        {
            var clientes = new ClientesPage(ClientesPageType.Clientes) { IsVisibleNovo = false };
            await ((App)Application.Current).PushModalAsync(new NavigationPage(clientes));
            return await clientes.Result() is CLIENTE cliente ? await Atendimento.IniciarPedido(cliente.CLIENTE_ID, orcamento) : null;
        }

        /// <summary>
        /// An order (or quote) saved here and not yet sent becomes the open order again, as the
        /// backup's order, with its number, options, items and installments; its saved copy is
        /// replaced when it is saved again (A.S.EmEdicao). One already sent, or not found, is
        /// refused.
        /// </summary>
        internal static async Task<ReturnMessage> EditarPedido(Guid id, bool orcamento)
        {
            var conn = Util.Database.GetConnection();
            PEDIDO pedido;
            System.Collections.Generic.List<PEDIDO_PRODUTO> itens;
            System.Collections.Generic.List<PEDIDO_PARCELA> parcelas;
            using (conn.Lock())
            {
                pedido = orcamento ? conn.Find<ORCAMENT>(id) : conn.Find<PEDIDO>(id);
                if (pedido == null || pedido.__ATTRIB__ != SQLiteObject.enuAttrib.New)
                    return new ReturnMessage(1, false, AppResources.NaoPermRemoverPedJaTransmitido);
                if (conn.Find<CLIENTE>(pedido.ID_CLIENTE) == null)
                    return new ReturnMessage(2, false, AppResources.PedClienteNaoEncontrado);
                itens = orcamento ? conn.Table<ORCAMENT_PRODUTO>().Where(i => i.ID_PEDIDO == id).ToList<PEDIDO_PRODUTO>()
                    : conn.Table<PEDIDO_PRODUTO>().Where(i => i.ID_PEDIDO == id).ToList();
                parcelas = orcamento ? conn.Table<ORCAMENT_PARCELA>().Where(p => p.ID_PEDIDO == id).ToList<PEDIDO_PARCELA>()
                    : conn.Table<PEDIDO_PARCELA>().Where(p => p.ID_PEDIDO == id).ToList();
            }
            var cabecalho = new PEDIDO_BCK();
            pedido.CopyProperties(cabecalho);
            cabecalho.PEDIDOORIGEM = orcamento ? PedidoOrigem.Orcamento : PedidoOrigem.Pedido;
            PedidoBck.Limpa();
            PedidoBck.GravaCabecalho(cabecalho);
            var sessao = global::A.S.Retoma();
            foreach (var item in itens)
                sessao.Produtos.Add(item);
            foreach (var parcela in parcelas)
                sessao.Parcelas.Add(parcela);
            await ((App)Application.Current).trocaMainPage(new PedidoProdutosPage());
            return new ReturnMessage(0, true, null);
        }

        /// <summary>
        /// Deletes the order (or quote) with its items and installments, from whichever order
        /// table holds it: rows never sent are purged, sent ones are marked removed, and then a
        /// sync sends the removal.
        /// </summary>
        internal static Task DeletaPedidoeEnvia(Guid id, bool orcamento)
        {
            if (Apaga(id, orcamento))
                DataSync.Instance.Sync();
            return Task.CompletedTask;
        }

        /// <summary>
        /// True when a deleted row had already been sent.
        /// </summary>
        internal static bool Apaga(Guid id, bool orcamento)
        {
            var conn = Util.Database.GetConnection();
            using (conn.Lock())
                return orcamento ? Apaga<ORCAMENT, ORCAMENT_PRODUTO, ORCAMENT_PARCELA>(conn, id)
                    : Apaga<PEDIDO, PEDIDO_PRODUTO, PEDIDO_PARCELA>(conn, id) | Apaga<PEDIDO_ANT, PEDIDO_PRODUTO_ANT, PEDIDO_PARCELA>(conn, id) | Apaga<PEDIDO_PND, PEDIDO_PRODUTO_PND, PEDIDO_PARCELA>(conn, id);
        }

        private static bool Apaga<TPedido, TItem, TParcela>(SQLiteConnectionWithLock conn, Guid id)
            where TPedido : PEDIDO, new() where TItem : PEDIDO_PRODUTO, new() where TParcela : PEDIDO_PARCELA, new()
        {
            var pedido = conn.Find<TPedido>(id);
            if (pedido == null)
                return false;
            var linhas = conn.Query<TItem>($"SELECT * FROM {conn.GetMapping<TItem>().TableName} WHERE ID_PEDIDO = ?", id).Cast<SQLiteObject>()
                .Concat(conn.Query<TParcela>($"SELECT * FROM {conn.GetMapping<TParcela>().TableName} WHERE ID_PEDIDO = ?", id)).Append(pedido).ToList();
            var enviado = linhas.Any(l => l.__ATTRIB__ != SQLiteObject.enuAttrib.New);
            conn.RunInTransaction(() => conn.DeleteAll(linhas));
            return enviado;
        }
    }
}
