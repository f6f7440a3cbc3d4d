using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using commerce;
using commerce.Common;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Util;
using commerce.ViewModels.Services;
using Xamarin.Forms;
using commerce.Terminal;

namespace A
{
    /// <summary>
    /// The order (or quote) being edited; there is one at a time, reached as S.Instance. Abre opens
    /// it for a client, its parts hold the items, sub-orders, options, totals and installments,
    /// grava stores it in the order tables and DisposeInstance drops it. While no order is open,
    /// Instance is an empty session with Aberto false.
    /// </summary>
    internal class S : commerce.Models.Base
    {
        private static S instance;
        internal static S Instance => instance ?? (instance = new S());

        /// <summary>
        /// Drops the order, and its backup with it, so that an order left is not offered again.
        /// </summary>
        internal static void DisposeInstance()
        {
            instance = null;
            PedidoBck.Limpa();
        }

        /// <summary>
        /// Opens a new order, or a quote, for the client: the client's price table (unless one is
        /// given), payment condition, carrier, transport and freight become the order's options,
        /// and the header is written to the backup so the order can be resumed.
        /// </summary>
        internal static S Abre(CLIENTE cliente, bool orcamento, Guid idTabPreco = default(Guid), VISITA visita = null)
        {
            var s = instance = new S { Cliente = cliente, Orcamento = orcamento, Visita = visita, Aberto = true };
            s.IDTabPreco = idTabPreco != Guid.Empty ? idTabPreco : cliente.ID_TABPRECO;
            s.IDPedido = Database.GenId(orcamento ? nameof(ORCAMENT) : nameof(PEDIDO));
            var conn = Database.GetConnection();
            using (conn.Lock())
            {
                s.OpcoesDeFaturamento.Condicao = conn.Find<COND_PGTO>(cliente.ID_COND_PGTO);
                s.OpcoesDeFaturamento.Portador = conn.Find<PORTADOR>(cliente.ID_PORTADOR);
                s.OpcoesDeTransporte.Transportadora = conn.Find<TRANSP>(cliente.ID_TRANSP);
                s.OpcoesDeTransporte.Frete = conn.Find<FRETE>(cliente.ID_FRETE);
            }
            PedidoBck.Limpa();
            PedidoBck.GravaCabecalho(s.Cabecalho(new PEDIDO_BCK()));
            return s;
        }

        /// <summary>
        /// Reopens the order kept in the backup (see PedidoBck.HasBackup), with the header's
        /// options, its items and installments; returns null when there is none or its client no
        /// longer exists. An order already saved under its number is being edited (EmEdicao): it
        /// replaces the saved copy when saved.
        /// </summary>
        internal static S Retoma()
        {
            var cab = PedidoBck.Cabecalho();
            var conn = Database.GetConnection();
            var cliente = cab == null ? null : conn.Find<CLIENTE>(cab.ID_CLIENTE);
            if (cliente == null)
                return null;
            var s = instance = new S { Cliente = cliente, Orcamento = cab.PEDIDOORIGEM == PedidoOrigem.Orcamento, Aberto = true };
            s.IDPedido = cab.PEDIDO_ID;
            s.IDTabPreco = cab.ID_TABPRECO;
            s.IDRepres = cab.ID_REPRES;
            s.Inicio = cab.HORAINIDIGITACAO;
            using (conn.Lock())
            {
                s.OpcoesDeFaturamento.Condicao = conn.Find<COND_PGTO>(cab.ID_COND_PGTO);
                s.OpcoesDeFaturamento.Portador = conn.Find<PORTADOR>(cab.ID_PORTADOR);
                s.OpcoesDeFaturamento.Semana = cab.DATASEMANAFAT;
                s.OpcoesDeFaturamento.AnoMes = cab.FATPROG_ANOMES;
                s.OpcoesDeFaturamento.PedIncompleto = cab.PEDINCOMPLETO == 1;
                s.OpcoesDeTransporte.Transportadora = conn.Find<TRANSP>(cab.ID_TRANSP);
                s.OpcoesDeTransporte.Frete = conn.Find<FRETE>(cab.ID_FRETE);
                s.OpcoesDeEntrega = new PedidoOpcoesDeEntrega { Data = cab.DATA_ENT, Hora = cab.HORA_ENT.TimeOfDay, Urgente = cab.URGENTE == 1, Endereco = cab.ENDERECO_ENT, Cidade = cab.CIDADE_ENT,
                    UF = conn.Find<UF>(cab.ID_UF_ENT), Bairro = cab.BAIRRO_ENT, CEP = cab.CEP_ENT, Telefone = cab.TELEFONE_ENT, EMail = cab.EMAIL_ENT, FAX = cab.FAX_ENT, EnderecoAlternativo = conn.Find<ENDEALT>(cab.ID_ENDEALT) };
                s.Visita = conn.Find<VISITA>(cab.ID_VISITA);
                s.Vendedor = conn.Find<VENDEDOR>(cab.ID_VENDEDOR);
                s.Supervisor = conn.Find<SUPERVISOR>(cab.ID_SUPERVISOR);
                s.Desconto = conn.Find<DESCONTO>(cab.ID_DESCONTO);
                s.EmEdicao = (s.Orcamento ? conn.Find<ORCAMENT>(s.IDPedido) : conn.Find<PEDIDO>(s.IDPedido)) != null;
            }
            s.DescontoValor = cab.DESCONTO;
            s.OrdemDeCompra = cab.ORDEMC;
            s.Observacoes = cab.OBS;
            s.PedProdOperacaoID = cab.ID_PEDPRODOPERACAO;
            s.Produtos.AddNoBck(PedidoBck.Itens().Select(r => { PedidoProduto p = r; p.PEDPRODBCK_ID = r.PEDIDO_PRODUTO_ID; return p; }).ToList());
            foreach (var p in PedidoBck.Parcelas())
                s.Parcelas.Insert(s.Parcelas.Count, p);
            return s;
        }

        internal bool Aberto { get; private set; }
        internal bool Orcamento { get; private set; }
        internal bool EmEdicao { get; private set; }
        internal bool IsBusy { get; set; }
        internal DateTime Inicio { get; private set; } = DateTime.Now;

        internal CLIENTE Cliente { get; private set; }
        internal string ClienteNome { get; set; }
        internal string ClienterazaoSocial { get; set; }
        internal string ClienteCNPJ { get; set; }
        internal CLIENTE_PND ClientePnd { get; set; }
        internal VISITA Visita { get; private set; }

        private List<ZONA> clienteZonas;
        /// <summary>
        /// The client's delivery zone (a list of at most one), read once.
        /// </summary>
        internal List<ZONA> ClienteZonas => clienteZonas ?? (clienteZonas = new[] { Database.GetConnection().Find<ZONA>(Cliente?.ID_ZONA ?? Guid.Empty) }.Where(z => z != null).ToList());

        /// <summary>
        /// Number of the client's titles that are open and past due.
        /// </summary>
        internal int TitVencidos => Database.GetConnection().ExecuteScalar<int>("SELECT COUNT(*) FROM TITULO WHERE ID_CLIENTE = ? AND VENCIMENTO < ? AND VALOR > 0 AND ID_TITULOSTATUS IN (?, ?)", Cliente?.CLIENTE_ID ?? Guid.Empty, DateTime.Today, TituloStatus.Aberto, TituloStatus.QuitadoParcialmente);

        internal Guid IDPedido { get; private set; }
        internal Guid IDTabPreco { get; set; }
        internal Guid IDRepres { get; set; }
        internal Guid PedProdOperacaoID { get; set; }
        internal string Observacoes { get; set; }
        internal string OrdemDeCompra { get; set; }
        internal VENDEDOR Vendedor { get; set; }
        internal SUPERVISOR Supervisor { get; set; }
        internal byte[] Assinatura { get; set; }
        internal bool FiltroComAgrupagmento { get; set; }
        internal Guid FiltroComEstoque { get; set; }

        private DESCONTO desconto;
        /// <summary>
        /// A discount chosen from the list sets the order discount percentage to its FATOR.
        /// </summary>
        internal DESCONTO Desconto { get => desconto; set { desconto = value; DescontoValor = value?.FATOR ?? 0; } }
        internal decimal DescontoValor { get; set; }

        internal PedidoOpcoesDeFaturamento OpcoesDeFaturamento { get; } = new PedidoOpcoesDeFaturamento();
        internal PedidoOpcoesDeEntrega OpcoesDeEntrega { get; set; } = new PedidoOpcoesDeEntrega();
        internal PedidoOpcoesDeTransporte OpcoesDeTransporte { get; set; } = new PedidoOpcoesDeTransporte();
        internal PedidoRespostas Respostas { get; } = new PedidoRespostas();

        // The parts of the order; the ones that read settings or tables on creation are built on
        // first use.
        private readonly Parametro configuracao = new Parametro();
        internal PedidoProdutos Produtos { get; } = new PedidoProdutos();
        private readonly PedidoAPagar subpedidos = new PedidoAPagar();
        internal PedidoParcelas Parcelas { get; } = new PedidoParcelas();
        internal PedidoTotaisGerais Totais { get; } = new PedidoTotaisGerais();
        private readonly PedidoTotalService quantidades = new PedidoTotalService();
        private readonly ValidacaoPedido validacao = new ValidacaoPedido();
        internal PedidoKitsPromocionais PedidoKitsPromocionais { get; } = new PedidoKitsPromocionais();
        private Impostos impostos;
        internal Impostos hI => impostos ?? (impostos = new Impostos());
        private EstoqueStore estoqueStore;
        internal EstoqueStore Estoque => estoqueStore ?? (estoqueStore = new EstoqueStore());
        private DescontoGrupoProduto descontoGrupo;
        private HistoricoVendasProdutos historico;
        private Filters bloqueios;

        // The same parts under the names their callers use.
        internal Parametro C() => configuracao;
        internal Parametro parEmpresa() => configuracao;
        internal Parametro Config() => configuracao;
        internal Parametro Configuracoes() => configuracao;
        internal Parametro GetConfiguracao() => configuracao;
        internal Parametro Configuracao => configuracao;
        internal Parametro CFG => configuracao;

        internal PedidoProdutos g() => Produtos;
        internal PedidoProdutos pedido() => Produtos;
        internal PedidoProdutos Pedido => Produtos;
        internal PedidoProdutos PEDIDOPRODUTOS => Produtos;
        internal PedidoProdutos PEDIDO_CORRENTE_ITENS => Produtos;
        internal PedidoProdutos ProdutosDaSessao() => Produtos;
        internal PedidoProdutos GetProdutos() => Produtos;

        internal PedidoTotalService b() => quantidades;
        internal PedidoTotalService Itens() => quantidades;

        internal PedidoAPagar H() => subpedidos;
        internal PedidoAPagar subPedidos() => subpedidos;
        internal PedidoAPagar Subpedidos() => subpedidos;
        internal PedidoAPagar SubPedidos => subpedidos;
        internal PedidoAPagar PedidosDaSessao() => subpedidos;
        internal PedidoAPagar GetSubpedidos() => subpedidos;

        internal PedidoParcelas ParcelasPedido() => Parcelas;
        internal PedidoParcelas f() => Parcelas;

        internal ValidacaoPedido c() => validacao;

        internal PedidoKitsPromocionais Kits() => PedidoKitsPromocionais;
        internal PedidoKitsPromocionais BancoDados() => PedidoKitsPromocionais;
        internal PedidoKitsPromocionais e() => PedidoKitsPromocionais;

        internal EstoqueStore D() => Estoque;
        internal EstoqueStore estoque() => Estoque;
        internal EstoqueStore DB => Estoque;
        internal EstoqueStore BancoDadosEstoque() => Estoque;

        /// <summary>
        /// The client's discounts by product group (CLIDSCGPRD), read on first use.
        /// </summary>
        internal DescontoGrupoProduto d()
        {
            if (descontoGrupo == null)
            {
                var rows = Database.GetConnection().Query<CLIDSCGPRD>("SELECT * FROM CLIDSCGPRD WHERE ID_CLIENTE = ?", Cliente?.CLIENTE_ID ?? Guid.Empty);
                descontoGrupo = new DescontoGrupoProduto { GrpProdRow = rows.GroupBy(r => r.ID_PRODGRUPO).ToDictionary(r => r.Key, r => r.Last()) };
            }
            return descontoGrupo;
        }
        internal DescontoGrupoProduto kitProm() => d();

        internal HistoricoVendasProdutos F() => historico ?? (historico = new HistoricoVendasProdutos(Cliente?.CLIENTE_ID ?? Guid.Empty));

        /// <summary>
        /// Groups, subgroups, products, brands and reps blocked for the client, read on first use.
        /// </summary>
        internal Filters E()
        {
            if (bloqueios == null)
            {
                var filtros = new Filters();
                filtros.Initialize(Cliente);
                bloqueios = filtros;
            }
            return bloqueios;
        }
        internal Filters produtosBloqueados() => E();

        /// <summary>
        /// True while the order has a price table of its own.
        /// </summary>
        internal bool TemTabPrecoSelecionada() => IDTabPreco != Guid.Empty;
        internal bool i() => TemTabPrecoSelecionada();
        internal bool J() => TemTabPrecoSelecionada();
        internal bool PedidoSemTabelaDePreco() => !TemTabPrecoSelecionada();

        /// <summary>
        /// The payment condition is fixed when it comes from the price table.
        /// </summary>
        internal bool condPgtoFixa() => C().OptFinanceiro_CondPgtoDaTabPreco;

        internal RegrasDeGravacao RegrasDeGravacao() => new RegrasDeGravacao(this);

        /// <summary>
        /// Applies the payment condition and carrier factors to every item's sale price, then
        /// tells the totals' listeners to read them again; the backup's header takes the options
        /// chosen so far.
        /// </summary>
        internal void CalculaTotal()
        {
            foreach (var subpedido in subpedidos)
                subpedido.Negociacao().AplicaFatoresAosPrecos(OpcoesDeFaturamento.Condicao, OpcoesDeFaturamento.Portador, OpcoesDeTransporte.Frete);
            OnPropertyChanged(nameof(Totais));
            if (Aberto)
                PedidoBck.GravaCabecalho(Cabecalho(new PEDIDO_BCK()));
        }

        /// <summary>
        /// Commission of one item: the commission percentage loses PRECOFATORDESC points for each
        /// point of discount beyond the automatic discount (PRECODESCAUT), never below zero, and
        /// applies to the item's value. Example: 5% commission, factor 0.5, automatic discount 2%,
        /// price 100 sold at 94 (6%): 5 - 0.5 x 4 = 3% of 94.
        /// </summary>
        internal decimal calculaComissao(decimal precoComis, decimal precoDescAut, decimal precoFatorDesc, decimal precoTab, decimal precoUnit, decimal quantidade)
        {
            decimal desconto = precoTab > 0 ? (precoTab - precoUnit) * 100M / precoTab : 0M;
            decimal percentual = Math.Max(0M, precoComis - Math.Max(0M, desconto - precoDescAut) * precoFatorDesc);
            return quantidade * precoUnit * percentual / 100M;
        }

        /// <summary>
        /// Sets the order's price table; items already in the order keep their prices.
        /// </summary>
        internal Task<bool> TrocaTabelaDePrecos(Guid idTabPreco)
        {
            IDTabPreco = idTabPreco;
            coresPreco = null;
            PedidoBck.GravaCabecalho(Cabecalho(new PEDIDO_BCK()));
            OnPropertyChanged(nameof(IDTabPreco));
            return Task.FromResult(true);
        }

        internal Task atribuiListaPrecos() => TrocaTabelaDePrecos(IDTabPreco);

        /// <summary>
        /// Turns the open order into a quote: it takes a quote number and is saved as one.
        /// </summary>
        internal Task ConvertePedidoParaOrcamento()
        {
            Orcamento = true;
            IDPedido = Database.GenId(nameof(ORCAMENT));
            PedidoBck.GravaCabecalho(Cabecalho(new PEDIDO_BCK()));
            OnPropertyChanged(nameof(Orcamento));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the price list to add items, through the representative, group and subgroup
        /// steps; historico (the menu's automatic order) lists what the client bought before.
        /// </summary>
        internal Task abreListaPrecos(bool historico) => commerce.ViewModels.PedidoIncHierarquiaViewModel.PedidoHierarquiaCommandExecute(historico);

        /// <summary>
        /// The order header from the session: client, price table, options and dates.
        /// </summary>
        private T Cabecalho<T>(T p) where T : PEDIDO
        {
            p.PEDIDO_ID = IDPedido;
            p.PEDIDOORIGEM = Orcamento ? PedidoOrigem.Orcamento : PedidoOrigem.Pedido;
            p.ID_CLIENTE = Cliente.CLIENTE_ID;
            p.CNPJ = Cliente.CNPJ;
            p.NOMECLIENTE = Cliente.NOME;
            p.RSOCIALCLIENTE = Cliente.RSOCIAL;
            p.ID_CLIENTEPND = ClientePnd?.CLIENTEPND_ID ?? Guid.Empty;
            p.ID_TABPRECO = IDTabPreco;
            p.ID_REPRES = IDRepres;
            p.ID_COND_PGTO = OpcoesDeFaturamento.Condicao?.COND_PGTO_ID ?? Guid.Empty;
            p.ID_PORTADOR = OpcoesDeFaturamento.Portador?.PORTADOR_ID ?? Guid.Empty;
            p.DATASEMANAFAT = OpcoesDeFaturamento.Semana;
            p.FATPROG_ANOMES = OpcoesDeFaturamento.AnoMes;
            p.PEDINCOMPLETO = OpcoesDeFaturamento.PedIncompleto ? 1 : 0;
            p.ID_TRANSP = OpcoesDeTransporte.Transportadora?.TRANSP_ID ?? Guid.Empty;
            p.ID_FRETE = OpcoesDeTransporte.Frete?.FRETE_ID ?? Guid.Empty;
            p.DATA_ENT = OpcoesDeEntrega.Data;
            p.HORA_ENT = OpcoesDeEntrega.Data.Date + OpcoesDeEntrega.Hora;
            p.URGENTE = OpcoesDeEntrega.Urgente ? 1 : 0;
            p.ENDERECO_ENT = OpcoesDeEntrega.Endereco;
            p.CIDADE_ENT = OpcoesDeEntrega.Cidade;
            p.ID_UF_ENT = OpcoesDeEntrega.UF?.UF_ID ?? Guid.Empty;
            p.BAIRRO_ENT = OpcoesDeEntrega.Bairro;
            p.CEP_ENT = OpcoesDeEntrega.CEP;
            p.TELEFONE_ENT = OpcoesDeEntrega.Telefone;
            p.EMAIL_ENT = OpcoesDeEntrega.EMail;
            p.FAX_ENT = OpcoesDeEntrega.FAX;
            p.ID_ENDEALT = OpcoesDeEntrega.EnderecoAlternativo?.ENDEALT_ID ?? Guid.Empty;
            p.ID_VENDEDOR = Vendedor?.VENDEDOR_ID ?? Guid.Empty;
            p.ID_SUPERVISOR = Supervisor?.SUPERVISOR_ID ?? Guid.Empty;
            p.ID_DESCONTO = Desconto?.DESCONTO_ID ?? Guid.Empty;
            p.DESCONTO = DescontoValor;
            p.ORDEMC = OrdemDeCompra;
            p.OBS = Observacoes;
            p.ID_PEDPRODOPERACAO = PedProdOperacaoID;
            p.ID_VISITA = Visita?.VISITA_ID ?? Guid.Empty;
            p.HORAINIDIGITACAO = Inicio;
            p.DATA = DateTime.Now;
            return p;
        }

        /// <summary>
        /// Saves the order, or the quote, in one transaction: the header with the totals and the
        /// gateway payment of its items, marked as one that can be edited (PODEEDITAR 1; PEDIDO or
        /// ORCAMENT), its items (PEDIDO_PRODUTO / ORCAMENT_PRODUTO), installments (PEDIDO_PARCELA /
        /// ORCAMENT_PARCELA) and answers (PEDRESPOSTA / ORCRESPOSTA), in place of the saved copy of
        /// an order being edited; then the backup is cleared.
        /// </summary>
        internal void grava()
        {
            var cab = Cabecalho(Orcamento ? new ORCAMENT() : new PEDIDO());
            cab.VALOR_TOTAL = cab.VALOR_TOTAL_NF = Totais.TotalFinal;
            cab.VALOR_TOTAL_ITENS = Totais.Subtotal;
            cab.VALOR_IPI = Totais.Total_IPI;
            cab.COMISSAO = Totais.Total_Comissao;
            cab.VALOR_TOTAL_PCUSTO = Totais.Total_PrecoCusto;
            cab.VALOR_TOTAL_PREPOSICAO = Totais.Total_PrecoReposicao;
            cab.FLEX = Totais.Total_Flex;
            cab.FLEXPOS = Totais.Total_FlexPos;
            cab.FLEXNEG = Totais.Total_FlexNeg;
            cab.ASSINATURA = Assinatura;
            cab.TEMPODIGITACAO = cab.DATA - Inicio;
            cab.PODEEDITAR = 1;
            var pago = Produtos.FirstOrDefault(p => p.PAGAMENTOGATEWAY != commerce.Models.Sistema.Pagamentos.Gateway.None);
            if (pago != null)
            {
                cab.PAGAMENTO_GATEWAY = (int)pago.PAGAMENTOGATEWAY;
                cab.PAGAMENTO_TOKEN = pago.PAGAMENTOTOKEN;
                cab.PAGAMENTO_TOKENDATA = pago.PAGAMENTOTOKENDATA;
            }

            var linhas = new List<object> { cab };
            foreach (var p in Produtos)
            {
                var item = Orcamento ? p.ConvertTo<ORCAMENT_PRODUTO>() : p.ConvertTo<PEDIDO_PRODUTO>();
                item.ID_PEDIDO = IDPedido;
                item.DATA = cab.DATA;
                linhas.Add(item);
            }
            foreach (var p in Parcelas)
            {
                var parcela = Orcamento ? p.ToRegistro<ORCAMENT_PARCELA>() : p.ToRegistro<PEDIDO_PARCELA>();
                parcela.ID_PEDIDO = IDPedido;
                linhas.Add(parcela);
            }
            foreach (var r in Respostas)
            {
                var resposta = Orcamento ? new ORCRESPOSTA { ID_ORCAMENTO = IDPedido } : new PEDRESPOSTA { ID_PEDIDO = IDPedido };
                resposta.ID_CLIENTE = Cliente.CLIENTE_ID;
                resposta.ID_PEDPERGUNTA = r.Key;
                resposta.RESPOSTA = r.Value;
                linhas.Add(resposta);
            }

            var conn = Database.GetConnection();
            using (conn.Lock())
                conn.RunInTransaction(() =>
                {
                    if (EmEdicao)
                        commerce.ViewModels.Pedidos.SendToServer.Apaga(IDPedido, Orcamento);
                    linhas.ForEach(l => conn.Insert(l));
                });
            PedidoBck.Limpa();
        }

        /// <summary>
        /// Colour of an order line by its operation, as the catalogue shows it: grey for a sale,
        /// the configured colours for exchange, bonus, loan and gift (the flag is not used).
        /// </summary>
        internal static Color CorProdutoOperacao(PedidoProduto produto, bool fundo)
        {
            var op = produto?.ID_PEDPRODOPERACAO ?? Guid.Empty;
            string chave = op == Operacao.Troca ? "BKCOLORTROCA" : op == Operacao.Bonificacao ? "BKCOLORBONIFICACAO"
                : op == Operacao.Comodato ? "BKCOLORCOMODATO" : op == Operacao.Brinde ? "BKCOLORBRINDE" : null;
            return chave == null ? Color.Gray : Color.FromUint((uint)TerminalParams.Instance.getInt(chave));
        }

        private Dictionary<Guid, int> coresPreco;
        /// <summary>
        /// Colour (RGB) per product from its row in the order's price table (PRECO.COR), read once
        /// per table.
        /// </summary>
        internal static Dictionary<Guid, int> CoresPreco => Instance.coresPreco ?? (Instance.coresPreco = Database.GetConnection()
            .Query<commerce.Infrastructure.Tuple<Guid, int>>("SELECT ID_PROD AS Item1, COR AS Item2 FROM PRECO WHERE ID_TAB = ? AND COR <> 0", Instance.IDTabPreco)
            .GroupBy(t => t.Item1).ToDictionary(t => t.Key, t => t.First().Item2));

        /// <summary>
        /// Opens an order, or a quote, for the client with this id (in the visit given); false
        /// when there is no such client. The credit limit is checked against the order's total
        /// when it is saved (ValidacaoPedido).
        /// </summary>
        internal static Task<bool> VerificarLimiteCredito(Guid clienteId, bool orcamento, VISITA visita = null)
        {
            var cliente = Database.GetConnection().Find<CLIENTE>(clienteId);
            if (cliente != null)
                Abre(cliente, orcamento, visita: visita);
            return Task.FromResult(cliente != null);
        }

        /// <summary>
        /// Opens an order for the client (see VerificarLimiteCredito) and returns the client.
        /// </summary>
        internal static async Task<CLIENTE> GetCliente(Guid clienteId) => await VerificarLimiteCredito(clienteId, false) ? Instance.Cliente : null;

        internal string S_EMPRESA_CODIGO => TerminalParams.Instance.getString(TerminalParams.S_EMPRESA_CODIGO);

        internal static string leEstoqueStr(Guid produtoId) => Instance.Estoque.leEstoqueStr(produtoId);
    }
}
