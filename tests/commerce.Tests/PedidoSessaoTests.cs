/*
 * Each test seeds only the rows it needs with InsertOrReplace, so reseeding the same ids cannot
 * fail on a duplicate key. It then opens or resumes an order through S and compares sub-order,
 * backup and total results with values worked out by hand from those rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using A;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Sincronizer;
using commerce.Terminal;
using commerce.ViewModels.Pedidos;
using Nextdata.Extensions;
using Xunit;

namespace commerce.Tests
{
    /// <summary>
    /// The open order on a database the test fills: an order opened for a client and closed on the
    /// closing screen, resumed from its backup, its sub-orders, quantities and totals per
    /// operation, installments and the client look-ups. Totals with taxes and factors, validation
    /// and grava read settings under hidden names, so they are not run here.
    /// </summary>
    [Collection("Database")]
    public class PedidoSessaoTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Uses the connection that DatabaseFixture set up.
        /// </summary>
        static SQLite.SQLiteConnection Raw => commerce.Util.Database.GetConnection();
        /// <summary>
        /// Ids used as ID_VENC_TIPO_REP for the installment due dates.
        /// </summary>
        static readonly Guid Dias = new Guid("1D3F132774F4AA51BDAB4E28EB1AC02D"), Semanas = new Guid("ADEC5563C4D8FD428342623EC83123C6"), Meses = new Guid("B597702A0F15F48FAA484AE136C5C7C2");

        /// <summary>
        /// Stores client id with price table 30, condition 40, portador 50, carrier 60 and zone 90,
        /// the rows the constructor seeds, and returns it.
        /// </summary>
        static CLIENTE Cliente(int id)
        {
            var cliente = new CLIENTE { CLIENTE_ID = id.ToGuid(), NOME = "Loja " + id, CNPJ = "1" + id, ID_TABPRECO = 30.ToGuid(), ID_COND_PGTO = 40.ToGuid(), ID_PORTADOR = 50.ToGuid(), ID_TRANSP = 60.ToGuid(), ID_ZONA = 90.ToGuid(), CIDADE = "Recife" };
            Raw.InsertOrReplace(cliente);
            return cliente;
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so these rows are seeded again before every
        /// test, and InsertOrReplace keeps that from failing on existing keys.
        /// </summary>
        public PedidoSessaoTests()
        {
            Raw.InsertOrReplace(new COND_PGTO { COND_PGTO_ID = 40.ToGuid(), DESCRICAO = "30/60/90", NPARC = 3 });
            Raw.InsertOrReplace(new PORTADOR { PORTADOR_ID = 50.ToGuid(), DESCRICAO = "Banco" });
            Raw.InsertOrReplace(new TRANSP { TRANSP_ID = 60.ToGuid() });
            Raw.InsertOrReplace(new ZONA { ZONA_ID = 90.ToGuid(), MINDIASENT = 2, DIASENT = 62 });
        }

        /// <summary>
        /// Builds an item; the totals test shows that PRECOVEN is summed as given, not multiplied
        /// by QUANTIDADE.
        /// </summary>
        static PedidoProduto Item(int subpedido, Guid operacao, int repres, int grupo, decimal quantidade, decimal valor) =>
            new PedidoProduto { SUBPEDIDO = subpedido, ID_PEDPRODOPERACAO = operacao, ID_REPRES = repres.ToGuid(), ID_PRODGRUPO = grupo.ToGuid(), QUANTIDADE = quantidade, PRECOVEN = valor };

        [Fact]
        public void An_order_takes_the_clients_options_and_the_closing_screens_choices_reach_its_items_and_header()
        {
            var vendedor = new VENDEDOR { VENDEDOR_ID = 80.ToGuid(), NOME = "Ana" };
            var supervisor = new SUPERVISOR { SUPERVISOR_ID = 81.ToGuid(), NOME = "Rui" };
            Raw.InsertOrReplace(vendedor);
            Raw.InsertOrReplace(supervisor);
            Raw.InsertOrReplace(new COND_PGTO { COND_PGTO_ID = 42.ToGuid(), DESCRICAO = "A vista", NPARC = 1 });
            // Opened for client 1, the order starts from the client's table 30, condition 40
            // (30/60/90) and carrier 60.
            var s = S.Abre(Cliente(1), false);
            Assert.Equal((30.ToGuid(), "30/60/90", 60.ToGuid()), (s.IDTabPreco, s.OpcoesDeFaturamento.Condicao.DESCRICAO, s.OpcoesDeTransporte.Transportadora.TRANSP_ID));
            s.Produtos.Add(Item(1, Operacao.Venda, 7, 70, 2, 20));
            s.Produtos.Add(Item(1, Operacao.Bonificacao, 7, 71, 1, 5));

            var fechamento = PedidoTelasTests.NovaVm<PedidoFechamento>(new PedidoTelasTests.Navegacao(), ("SubPedido", s.H()[1]));
            fechamento.OrdemDeCompra = "OC-77";
            // The second, longer purchase order number is refused and OC-77 stays, as the
            // assertions below expect.
            fechamento.OrdemDeCompra = "OC-7777777777";
            fechamento.Vendedor = vendedor;
            fechamento.Supervisor = supervisor;
            var faturamento = s.H()[1].OpcoesDeFaturamento();
            faturamento.Condicao = Raw.Find<COND_PGTO>(42.ToGuid());
            // Atualiza writes condition 42 back to entry 1 of s.H(), and from there it reaches
            // every item.
            s.H()[1].Atualiza(faturamento);

            // Every item, of both operations, carries the order number, seller 80, supervisor 81
            // and condition 42.
            Assert.All(s.Produtos, p => Assert.Equal(("OC-77", 80.ToGuid(), 81.ToGuid(), 42.ToGuid()), (p.ORDEMC, p.ID_VENDEDOR, p.ID_SUPERVISOR, p.ID_COND_PGTO)));
            Assert.Equal(("OC-77", "Ana", "Rui"), (fechamento.OrdemDeCompra, fechamento.Vendedor.NOME, fechamento.Supervisor.NOME));
            Assert.Equal(("OC-77", "Ana", "Rui", "A vista"), (s.OrdemDeCompra, s.Vendedor.NOME, s.Supervisor.NOME, s.OpcoesDeFaturamento.Condicao.DESCRICAO));
        }

        [Fact]
        public void An_order_resumed_from_the_backup_keeps_its_number_and_options_and_one_left_is_not_offered_again()
        {
            Raw.InsertOrReplace(new FRETE { FRETE_ID = 70.ToGuid() });
            Raw.InsertOrReplace(new VISITA { VISITA_ID = 71.ToGuid(), ID_CLIENTE = 6.ToGuid() });
            Raw.InsertOrReplace(new DESCONTO { DESCONTO_ID = 72.ToGuid(), FATOR = 5 });
            Cliente(6);
            var entrega = DateTime.Today.AddDays(3);
            // Backup header for order 73 of client 6, with every option filled.
            PedidoBck.GravaCabecalho(new PEDIDO_BCK { PEDIDO_ID = 73.ToGuid(), ID_CLIENTE = 6.ToGuid(), PEDIDOORIGEM = PedidoOrigem.Pedido, ID_COND_PGTO = 40.ToGuid(), ID_TRANSP = 60.ToGuid(),
                ID_FRETE = 70.ToGuid(), DATA_ENT = entrega, URGENTE = 1, ID_VISITA = 71.ToGuid(), ID_DESCONTO = 72.ToGuid(), DESCONTO = 4, ORDEMC = "OC-1" });

            var s = S.Retoma();
            // No PEDIDO row 73 exists yet, so the resumed order is not marked as being edited.
            Assert.Equal((73.ToGuid(), false), (s.IDPedido, s.EmEdicao));
            Assert.Equal(("30/60/90", 60.ToGuid(), 70.ToGuid()), (s.OpcoesDeFaturamento.Condicao.DESCRICAO, s.OpcoesDeTransporte.Transportadora.TRANSP_ID, s.OpcoesDeTransporte.Frete.FRETE_ID));
            // URGENTE 1 comes back as true and DESCONTO 4 as DescontoValor 4.
            Assert.Equal((entrega, true, 71.ToGuid(), 72.ToGuid(), 4m, "OC-1"), (s.OpcoesDeEntrega.Data, s.OpcoesDeEntrega.Urgente, s.Visita.VISITA_ID, s.Desconto.DESCONTO_ID, s.DescontoValor, s.OrdemDeCompra));

            // Saved already under its number (reopened for editing): it will replace that copy.
            Raw.InsertOrReplace(new PEDIDO { PEDIDO_ID = 73.ToGuid(), ID_CLIENTE = 6.ToGuid() });
            Assert.True(S.Retoma().EmEdicao);

            // Converting to a quote and switching to table 31 are both written to the backup
            // header, and the order id is expected to move away from 73.
            S.Instance.ConvertePedidoParaOrcamento().Wait();
            S.Instance.TrocaTabelaDePrecos(31.ToGuid()).Wait();
            Assert.Equal((PedidoOrigem.Orcamento, 31.ToGuid()), (PedidoBck.Cabecalho().PEDIDOORIGEM, PedidoBck.Cabecalho().ID_TABPRECO));
            Assert.NotEqual(73.ToGuid(), S.Instance.IDPedido);

            // After DisposeInstance nothing is open and the backup is gone, so the order is not
            // offered again.
            S.DisposeInstance();
            Assert.False(S.Instance.Aberto);
            Assert.False(PedidoBck.HasBackup());
        }

        [Fact]
        public void Items_make_the_sub_orders_and_their_quantities_and_totals_per_operation()
        {
            // Sub-order 1 sells 2 at 20 (group 70) and gives 1 at 5 (group 71), both for repres 7;
            // sub-order 2 sells 3 at 30 (group 70) for repres 8.
            var s = S.Abre(Cliente(2), false);
            s.Produtos.Add(Item(1, Operacao.Venda, 7, 70, 2, 20));
            s.Produtos.Add(Item(1, Operacao.Bonificacao, 7, 71, 1, 5));
            s.Produtos.Add(Item(2, Operacao.Venda, 8, 70, 3, 30));

            // Each Add is written to the backup at once.
            Assert.Equal(3, PedidoBck.Itens().Count);
            Assert.Equal(new[] { 1, 2 }, s.H().Select(sp => sp.SUBPEDIDO).OrderBy(n => n));
            Assert.Equal(2, s.H().TotalSubpedidos);
            // Quantity 6 is 2+1+3, group 70 is 2+3 = 5, and repres 7 is 2+1 = 3.
            Assert.Equal(6m, s.b().QuantidadeTotal());
            Assert.Equal(5m, s.b().QuantidadeDoGrupo(70.ToGuid()));
            Assert.Equal(3m, s.b().QuantidadePorRepres()[7.ToGuid()]);
            Assert.Equal(3m, s.H()[1].Pesquisa().QuantidadeDaRepres(7.ToGuid()));

            var primeiro = s.H()[1].Negociacao();
            // Totals add PRECOVEN: sub-order 1 has sales of 20 and bonus of 5, all sales are 20+30
            // = 50, and repres 7 has 20+5 = 25.
            Assert.Equal(20m, primeiro.TotalPorOperacao(Operacao.Venda));
            Assert.Equal(5m, primeiro.TotalPorOperacao()[Operacao.Bonificacao]);
            Assert.Equal(20m, primeiro.TotalPorProdGrupo(70.ToGuid()));
            Assert.Equal(50m, s.Totais.TotalPorOperacao(Operacao.Venda));
            Assert.Equal(25m, s.Totais.TotalPorRepres()[7.ToGuid()]);

            // Clearing the items removes them from the backup too.
            s.Produtos.Clear();
            Assert.Empty(PedidoBck.Itens());
        }

        [Fact]
        public void Installments_follow_the_due_dates_of_the_condition_and_the_last_takes_the_remainder()
        {
            var cond = new COND_PGTO { COND_PGTO_ID = 41.ToGuid(), NPARC = 3 };
            Raw.InsertOrReplace(new VENC_COND_PGTO { VENC_COND_PGTO_ID = 411.ToGuid(), ID_COND_PGTO = cond.COND_PGTO_ID, ORDEM = 1, ID_VENC_TIPO_REP = Dias, QUANTREP = 30 });
            Raw.InsertOrReplace(new VENC_COND_PGTO { VENC_COND_PGTO_ID = 412.ToGuid(), ID_COND_PGTO = cond.COND_PGTO_ID, ORDEM = 2, ID_VENC_TIPO_REP = Semanas, QUANTREP = 6 });
            Raw.InsertOrReplace(new VENC_COND_PGTO { VENC_COND_PGTO_ID = 413.ToGuid(), ID_COND_PGTO = cond.COND_PGTO_ID, ORDEM = 3, ID_VENC_TIPO_REP = Meses, QUANTREP = 3 });
            var s = S.Abre(Cliente(3), false);

            // Splitting 100 into 3 gives two parcels of 33.33, and the last takes 100 - 66.66 =
            // 33.34.
            new PedidoParcelas(1).AdicionarParcelas(cond, 100m, true);

            var hoje = DateTime.Today;
            var meses = hoje.AddMonths(3);
            Assert.Equal(new[] { 33.33m, 33.33m, 33.34m }, s.ParcelasPedido().Select(p => p.Valor));
            // Each date counts from today, not from the previous one: 30 days, then 6 weeks (42
            // days), then 3 months.
            Assert.Equal(new[] { hoje.AddDays(30), hoje.AddDays(42), meses }, s.ParcelasPedido().Select(p => p.Data));
            Assert.All(s.ParcelasPedido(), p => Assert.Equal(1, p.Subpedido));
            Assert.Equal(3, PedidoBck.Parcelas().Count);

            // Given dates are kept when there is one per due date; a sub-order's parcels are replaced.
            var datas = new List<DateTime> { hoje.AddDays(1), hoje.AddDays(2), hoje.AddDays(3) };
            // A second call for sub-order 1 replaces its parcels: still three, now 10 split as
            // 3.33, 3.33, 3.34 on the given dates.
            new PedidoParcelas(1).AdicionarParcelas(cond, 10m, false, datas);
            Assert.Equal(datas, s.ParcelasPedido().Select(p => p.Data));
            Assert.Equal(new[] { 3.33m, 3.33m, 3.34m }, s.ParcelasPedido().Select(p => p.Valor));

            // With no condition, sub-order 2 gets one parcel for the whole 80, due tomorrow.
            var semCondicao = new PedidoParcelas(2).GetParcelas(null, 80m, true);
            Assert.Equal(hoje.AddDays(1), semCondicao.Single().Data);
            Assert.Equal(80m, semCondicao.Single().Valor);
            Assert.Equal(2, semCondicao.Single().Subpedido);
        }

        [Fact]
        public void The_delivery_summary_shows_the_chosen_delivery_time()
        {
            RotasKmTests.Parametros((SIS_CLIENTE_DSP_HORAENTREGA.Key, "T"));
            try
            {
                // Starts from no open order before the summary is built.
                S.DisposeInstance();
                // With the setting on, the summary text is the time alone, 14:30, with no date.
                Assert.Equal("14:30", new PedidoOpcoesDeEntrega { Data = new DateTime(2031, 1, 6), Hora = new TimeSpan(14, 30, 0) }.ToString());
            }
            finally
            {
                TerminalParams.Reload();
            }
        }

        [Fact]
        public void Commission_loses_points_for_the_discount_beyond_the_automatic_one()
        {
            var s = S.Instance;
            // The expected values agree with 5 less 0.5 for each of the 4 discount points beyond 2
            // (100 sold at 94), which is 3% of 94 = 2.82. With no discount, 5% of 100 times 2 is
            // 10. In the last case 20 points at 1 each outweigh the 5, and the result is 0, not
            // negative.
            Assert.Equal(2.82m, s.calculaComissao(5m, 2m, 0.5m, 100m, 94m, 1m));
            Assert.Equal(10m, s.calculaComissao(5m, 2m, 0.5m, 100m, 100m, 2m));
            Assert.Equal(0m, s.calculaComissao(5m, 0m, 1m, 100m, 80m, 1m));
        }

        [Fact]
        public void Client_look_ups_read_its_overdue_titles_group_discounts_and_price_colours()
        {
            var cliente = Cliente(4);
            void Titulo(int id, long status, decimal valor, int dias) =>
                Raw.InsertOrReplace(new TITULO { TITULO_ID = id.ToGuid(), ID_CLIENTE = cliente.CLIENTE_ID, ID_TITULOSTATUS = status.ToGuid(), VALOR = valor, VENCIMENTO = DateTime.Today.AddDays(dias) });
            // Overdue titles 601 (status 1, 3 days late) and 602 (status 2, 1 day late) count. 603
            // is not due yet, 604 has status 4, and 605 is worth 0, which gives 2.
            Titulo(601, 1, 100m, -3);
            Titulo(602, 2, 50m, -1);
            Titulo(603, 1, 70m, 5);
            Titulo(604, 4, 90m, -9);
            Titulo(605, 1, 0m, -9);
            Raw.InsertOrReplace(new CLIDSCGPRD { CLIDSCGPRD_ID = 701.ToGuid(), ID_CLIENTE = cliente.CLIENTE_ID, ID_PRODGRUPO = 70.ToGuid(), PEDMIN = 500m });
            // Group 71's minimum belongs to client 5, so client 4 gets 0 for that group.
            Raw.InsertOrReplace(new CLIDSCGPRD { CLIDSCGPRD_ID = 702.ToGuid(), ID_CLIENTE = 5.ToGuid(), ID_PRODGRUPO = 71.ToGuid(), PEDMIN = 900m });
            // Only the client's table 30 is read and a COR of 0 is left out, so only product 1's
            // colour remains.
            Raw.InsertOrReplace(new PRECO { PRECO_ID = 801.ToGuid(), ID_TAB = 30.ToGuid(), ID_PROD = 1.ToGuid(), COR = 0xFF0000 });
            Raw.InsertOrReplace(new PRECO { PRECO_ID = 802.ToGuid(), ID_TAB = 30.ToGuid(), ID_PROD = 2.ToGuid(), COR = 0 });
            Raw.InsertOrReplace(new PRECO { PRECO_ID = 803.ToGuid(), ID_TAB = 32.ToGuid(), ID_PROD = 3.ToGuid(), COR = 5 });

            var s = S.Abre(cliente, false);

            Assert.Equal(2, s.TitVencidos);
            Assert.Equal(500m, s.d().getMinOrderValue(70.ToGuid()));
            Assert.Equal(701.ToGuid(), s.d().getServ(70.ToGuid()));
            Assert.Equal(0m, s.d().getMinOrderValue(71.ToGuid()));
            Assert.Equal(new Dictionary<Guid, int> { [1.ToGuid()] = 0xFF0000 }, S.CoresPreco);
        }
    }
}
