using System;
using System.Linq;
using commerce.DB;
using commerce.ViewModels.Pedidos;
using Nextdata.Extensions;
using Xunit;

namespace commerce.Tests
{
    /// <summary>
    /// Order list actions and the step after an order is saved, on a database the test fills.
    /// </summary>
    [Collection("Database")]
    public class PedidoTelasSessaoTests : IClassFixture<DatabaseFixture>
    {
        static commerce.Infrastructure.SQLite.SQLiteConnectionWithLock Conn => commerce.Util.Database.GetConnection();

        [Fact]
        public void Deleting_an_order_never_sent_purges_it_with_its_items_and_installments()
        {
            Conn.Insert(new PEDIDO { PEDIDO_ID = 601.ToGuid(), ID_CLIENTE = 7.ToGuid() });
            Conn.Insert(new PEDIDO_PRODUTO { PEDIDO_PRODUTO_ID = 602.ToGuid(), ID_PEDIDO = 601.ToGuid(), QUANTIDADE = 2 });
            Conn.Insert(new PEDIDO_PARCELA { PEDIDO_PARCELA_ID = 603.ToGuid(), ID_PEDIDO = 601.ToGuid(), VALOR = 10 });

            Assert.True(SendToServer.DeletaPedidoeEnvia(601.ToGuid(), false).IsCompleted);

            Assert.Empty(Conn.Query<PEDIDO>("SELECT * FROM PEDIDO WHERE PEDIDO_ID = ?", 601.ToGuid()));
            Assert.Empty(Conn.Query<PEDIDO_PRODUTO>("SELECT * FROM PEDIDO_PRODUTO WHERE ID_PEDIDO = ?", 601.ToGuid()));
            Assert.Empty(Conn.Query<PEDIDO_PARCELA>("SELECT * FROM PEDIDO_PARCELA WHERE ID_PEDIDO = ?", 601.ToGuid()));
        }

        [Fact]
        public void A_sent_order_is_not_reopened_for_editing()
        {
            Conn.Insert(new ORCAMENT { PEDIDO_ID = 611.ToGuid(), ID_CLIENTE = 7.ToGuid(), __ATTRIB__ = SQLiteObject.enuAttrib.Normal });

            var retorno = SendToServer.EditarPedido(611.ToGuid(), true).Result;

            Assert.False(retorno.Success);
            Assert.NotNull(Conn.Find<ORCAMENT>(611.ToGuid()));
            Assert.False(SendToServer.EditarPedido(612.ToGuid(), false).Result.Success);
        }

        [Fact]
        public void After_saving_the_visit_the_order_saved_last_was_taken_in_records_it()
        {
            var visita = new VISITA { VISITA_ID = 621.ToGuid(), ID_CLIENTE = 7.ToGuid(), DATA = DateTime.Today };
            Conn.Insert(visita);
            Conn.Insert(new PEDIDO { PEDIDO_ID = 622.ToGuid(), ID_CLIENTE = 7.ToGuid(), ID_VISITA = 621.ToGuid(), DATA = DateTime.Now.AddDays(1) });
            Conn.Insert(new PEDIDO { PEDIDO_ID = 623.ToGuid(), ID_CLIENTE = 7.ToGuid(), ID_VISITA = 621.ToGuid(), DATA = DateTime.Now });

            PosGravacao.Executar();

            Assert.Equal(622.ToGuid(), Conn.Find<VISITA>(621.ToGuid()).ID_PEDIDO);
        }

        [Fact]
        public void Cancelling_the_choice_of_an_order_to_import_closes_it_with_no_order_chosen()
        {
            var navegacao = new PedidoTelasTests.Navegacao();
            var vm = PedidoTelasTests.NovaVm<PedidosViewModel>(navegacao, ("mtcsPedidoEscolhido", new System.Threading.Tasks.TaskCompletionSource<PedidoGeral>()));
            vm.mbModalPage = true;
            var escolha = vm.Result();

            typeof(PedidosViewModel).GetMethod("Cancelar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(vm, null);
            vm.ItemTapped(null);

            Assert.True(escolha.IsCompleted);
            Assert.Null(escolha.Result);
            Assert.Equal(1, navegacao.Fechadas);
        }
    }
}
