/*
 * Groups an order's products by sub-order number, reads the fields that sub-order keeps on each of
 * its products, and writes them back. Most reads return a value only when every product agrees
 * (one distinct value) and otherwise give null, a default or leave the field unset. Writes copy
 * the value to every product; seller, supervisor, purchase order, observations and billing options
 * also go to S.Instance. Search and negotiation helpers are created lazily and cached per
 * instance, and their totals feed ValidaRegrasDeDescontoDoSubpedido, which runs
 * configuration-driven checks in a fixed order and stops at the first failure with its message.
 * The group-discount methods work out which discount rules apply, write them into prices and clear
 * them when they no longer match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using commerce.DB;
using Nextdata.Extensions;
using SQLite;
using Xamarin.Forms;
using commerce.Models.Sistema.Pagamentos;
using commerce.Resources;
using commerce.Services;
using commerce.Infrastructure;
using commerce.Util;
using A;
using commerce.Terminal;

namespace commerce.Models.Pedidos
{
	/// <summary>
	/// Contém uma lista de produtos de um mesmo subpedido.
	/// </summary>
	public class PedidoSubpedido : Base
	{
		/// <summary>
		/// The sub-order number, assigned only in the constructor. Every product query in this
		/// class and the gateway reference Documento use it as the key.
		/// </summary>
		internal int SUBPEDIDO { get; private set; }

        internal bool Selecionado;

        /// <summary>
        /// Cria uma nova instância da classe <see cref="PedidoSubpedido"/>
        /// </summary>
        /// <param name="subpedido">Número do subpedido.</param>
        internal PedidoSubpedido(int subpedido)
		{
			SUBPEDIDO = subpedido;
		}

        /// <summary>
        /// Holds the filter query, not a copy of its results. Where is deferred, so each
        /// enumeration re-reads the collection S.Instance.Produtos returned on the first call, and
        /// products added to that collection later still appear. Every read and write in this class
        /// goes through it.
        /// </summary>
        private IEnumerable<PedidoProduto> _pedidoProdutos;
        /// <summary>
        /// Obtém todos os produtos do subpedido.
        /// </summary>
        /// <returns>Uma coleção de produtos pertencentes a um mesmo subpedido.</returns>
        internal IEnumerable<PedidoProduto> PedidoProdutos()
        {
            // Built once per instance. When no product has this number, the query is simply empty,
            // and the agreement checks below fall back to their null, default or unset results.
            if (_pedidoProdutos == null)
                _pedidoProdutos = S.Instance.Produtos.Where(h => h.SUBPEDIDO == this.SUBPEDIDO);

            return _pedidoProdutos;
        }

        // The items under the names other callers use.
        internal IEnumerable<PedidoProduto> a() => PedidoProdutos();
        internal IEnumerable<PedidoProduto> GetProdutos() => PedidoProdutos();
        internal IEnumerable<PedidoProduto> Produtos => PedidoProdutos();

        /// <summary>
        /// Billing options kept for this sub-order while an order with several sub-orders is
        /// edited; the items keep their own values.
        /// </summary>
        internal PedidoOpcoesDeFaturamento Opcoes { get; set; }

        // Its parts under the short names other callers use.
        internal int A() => SUBPEDIDO;
        internal bool A(out string mensagemDeErro) => ValidaRegrasDeDescontoDoSubpedido(out mensagemDeErro);
        internal PedidoProdutoNegociacao C() => Negociacao();
        internal Guid E() => EstoqueLocDoSubpedido();
        internal Guid d() => RepresentanteDoSubPedido();
        internal PedidoSubpedidoAssociacoes b() => Pesquisa();
        internal PedidoOpcoesDeFaturamento c() => OpcoesDeFaturamento();
        internal Classes.EstoqueLoc.Util e() => EstoqueControllerDoSubPedido();

        /// <summary>
        /// The sub-order's reference at the payment gateways: order number and sub-order number,
        /// e.g. 1234-2.
        /// </summary>
        internal string Documento => $"{S.Instance.IDPedido.ToLong()}-{SUBPEDIDO}";

        /// <summary>
        /// Objeto auxiliar utilizado para criar a tela de produtos.
        /// </summary>
        /// <returns>O objeto auxiliar <see cref="PedidoProdutoFiltros"/> para aplicar os filtros e acessar os dados ligados à tela Produtos.</returns>
        internal PedidoProdutoFiltros Lista()
	    {
	        // Unlike Pesquisa and Negociacao, this creates a new filter object on every call, so
	        // no filter state carries over between calls.
	        return new PedidoProdutoFiltros(SUBPEDIDO);
	    }

        /// <summary>
        /// Backing field for Pesquisa, null until its first call.
        /// </summary>
        private PedidoSubpedidoAssociacoes _pesquisa;

        /// <summary>
        /// Objeto auxiliar utilizado para criar a tela de pesquisa de produtos.
        /// </summary>
        /// <returns>O objeto auxiliar <see cref="PedidoSubpedidoAssociacoes"/> para manipular os dados ligados à tela Pesquisa.</returns>
        internal PedidoSubpedidoAssociacoes Pesquisa()
        {
            // Created on first use and kept for the instance's lifetime, so every caller of this
            // sub-order shares the search helper, including the quantity checks in the validation
            // below.
            return _pesquisa ?? (_pesquisa = new PedidoSubpedidoAssociacoes(this));
        }

        /// <summary>
        /// Backing field for Negociacao, null until its first call.
        /// </summary>
        private PedidoProdutoNegociacao _produtoNegociacao;


        /// <summary>
        /// Objeto auxiliar utilizado para criar a tela de opções de faturamento e para validar condições de pagamento.
        /// </summary>
        /// <returns>O objeto auxiliar <see cref="PedidoProdutoNegociacao"/> para manipular os dados ligados à tela Opções de faturamento.</returns>
        internal PedidoProdutoNegociacao Negociacao()
        {
            // Cached the same way, so the many Negociacao() calls inside
            // ValidaRegrasDeDescontoDoSubpedido all reach one helper object.
            return _produtoNegociacao ?? (_produtoNegociacao = new PedidoProdutoNegociacao(this));
        }

        /// <summary>
        /// Recupera as opções de faturamento salvas para o subpedido.
        /// </summary>
        /// <returns>Um novo objeto <see cref="PedidoOpcoesDeFaturamento"/> contendo as opções de faturamento definidas para todos os produtos do subpedido.</returns>
        internal PedidoOpcoesDeFaturamento OpcoesDeFaturamento()
        {
            // A field is filled only when every product agrees on it. When products differ, or the
            // sub-order is empty, the field keeps whatever the PedidoOpcoesDeFaturamento
            // constructor set.
            var ret = new PedidoOpcoesDeFaturamento(this.SUBPEDIDO);
            var conn = Database.GetConnection();
            // The condition and carrier lookups below run while the connection lock is held.
            using (conn.Lock())
            {
                //ID_COND_PGTO
                if (PedidoProdutos().ToList().Select(g => g.ID_COND_PGTO).Distinct().Count() == 1)
                {
                    // Example: three products that all carry condition X give one distinct value,
                    // so X is looked up in the cache; products with X and Y give two, and Condicao
                    // is not set. Guid.Empty, which Atualiza writes for a null condition, reads
                    // back as null.
                    Guid condPgtoID = PedidoProdutos().FirstOrDefault().ID_COND_PGTO;
                    if (condPgtoID == Guid.Empty)
                        ret.Condicao = null;
                    else
                        ret.Condicao = conn.FindInCache<COND_PGTO>(condPgtoID);
                }

                //ID_PORTADOR
                if (PedidoProdutos().ToList().Select(g => g.ID_PORTADOR).Distinct().Count() == 1)
                {
                    // The carrier follows the same rule, with Guid.Empty again mapping back to
                    // null.
                    Guid portadorID = PedidoProdutos().FirstOrDefault().ID_PORTADOR;
                    if (portadorID == Guid.Empty)
                        ret.Portador = null;
                    else
                        ret.Portador = conn.FindInCache<PORTADOR>(portadorID);
                }

                //DATAFAT
                if (PedidoProdutos().ToList().Select(g => g.DATAFAT).Distinct().Count() == 1)
                {
                    // Billing date, week, year-month and the incomplete-order flag are copied as
                    // stored, with no lookup.
                    ret.Data = PedidoProdutos().FirstOrDefault().DATAFAT;
                }

                //DATASEMANAFAT
                if (PedidoProdutos().ToList().Select(g => g.DATASEMANAFAT).Distinct().Count() == 1)
                {
                    ret.Semana = PedidoProdutos().FirstOrDefault().DATASEMANAFAT;
                }

                //FATPROG_ANOMES
                if (PedidoProdutos().ToList().Select(g => g.FATPROG_ANOMES).Distinct().Count() == 1)
                {
                    ret.AnoMes = PedidoProdutos().FirstOrDefault().FATPROG_ANOMES;
                }

                //PEDINCOMPLETO
                if (PedidoProdutos().ToList().Select(g => g.PEDINCOMPLETO).Distinct().Count() == 1)
                {
                    ret.PedIncompleto = PedidoProdutos().FirstOrDefault().PEDINCOMPLETO;
                }
            }

            return ret;

        }

        /// <summary>
        /// Salva as opções do faturamento para todos os produtos do subpedido.
        /// </summary>
        /// <param name="opcoesDeFaturamento">Objeto <see cref="PedidoOpcoesDeFaturamento"/> contendo as opções de faturamento definidas pelo usuário.</param>
        internal void Atualiza(PedidoOpcoesDeFaturamento opcoesDeFaturamento)
	    {
            // Writes the same billing options to every product. This keeps the per-field agreement
            // that OpcoesDeFaturamento relies on when it reads the options back. A null Condicao
            // or Portador is stored as Guid.Empty. The session takes them too, as the order's
            // header and totals read them there.
            opcoesDeFaturamento.CopyProperties(S.Instance.OpcoesDeFaturamento);
            foreach (PedidoProduto prod in PedidoProdutos())
            {
                prod.ID_COND_PGTO = opcoesDeFaturamento.Condicao?.COND_PGTO_ID ?? Guid.Empty;
                prod.ID_PORTADOR = opcoesDeFaturamento.Portador?.PORTADOR_ID ?? Guid.Empty;
                prod.DATAFAT = opcoesDeFaturamento.Data;
                prod.DATASEMANAFAT = opcoesDeFaturamento.Semana;
                prod.FATPROG_ANOMES = opcoesDeFaturamento.AnoMes;
                prod.PEDINCOMPLETO = opcoesDeFaturamento.PedIncompleto;
            }
            // The backup rows are written only after every product holds the new values, so the
            // backup reflects the complete update. AFTER_UPDATE then runs with the name
            // OpcoesDeFaturamento.
            PersistirBackupDoPedido();
            AFTER_UPDATE(nameof(OpcoesDeFaturamento)); 
        }

        internal void PersistirBackupDoPedido()
        {
            // Builds one backup row per product in memory first, then writes them all in a single
            // locked update.
            var backup = new List<SQLiteObject>();
            foreach (var prod in PedidoProdutos())
            {
                var bck = prod.ConvertTo<PEDIDO_PRODUTO_BCK>();
                // Each backup row's key comes from the product's PEDPRODBCK_ID, which ties the
                // UpdateAll below to the backup row linked to that product.
                bck.PEDIDO_PRODUTO_ID = prod.PEDPRODBCK_ID;
                backup.Add(bck);
            }
            var conn = Database.GetConnection(false);
            using (conn.Lock())
            {
                // The whole list is updated and committed under one lock. An empty sub-order
                // produces an empty list.
                conn.UpdateAll(backup, true);
                conn.Commit();
            }
        }

        /// <summary>
        /// Obtém o representante dos produtos do subpedido.
        /// </summary>
        /// <returns>Representante do subpedido.</returns>
        internal Guid RepresentanteDoSubPedido()
        {
            // The representative comes from the first product only and is cached in repID for the
            // instance's life. Later changes to the products' ID_REPRES are not seen here.
            if (repID == null)
            {
                repID = PedidoProdutos().FirstOrDefault().ID_REPRES;
            }

            return repID.Value;
        }

        /// <summary>
        /// Cache for RepresentanteDoSubPedido, null until its first call.
        /// </summary>
        private Guid? repID;

        internal Guid EstoqueLocDoSubpedido()
        {
            // The stock location is taken from the first product and cached the same way as the
            // representative.
            if (estoqueLocID == null)
            {
                estoqueLocID = PedidoProdutos().FirstOrDefault().ID_ESTOQUELOC;
            }

            return estoqueLocID.Value;
        }

        internal Classes.EstoqueLoc.Util EstoqueControllerDoSubPedido()
        {
            // Builds a new Classes.EstoqueLoc.Util on every call around the cached location ID.
            // The validation below calls it several times, each time getting a fresh object.
            return new Classes.EstoqueLoc.Util(EstoqueLocDoSubpedido());
        }

        /// <summary>
        /// Cache for EstoqueLocDoSubpedido, null until its first call.
        /// </summary>
        private Guid? estoqueLocID;

        //Retorna Vendedor em comum dos produtos
        internal VENDEDOR VendedorComumDoSubpedido()
        {
            // A seller is returned only when all products carry the same ID_VENDEDOR. An empty
            // sub-order or mixed sellers give null.
            if (PedidoProdutos().Select(prod => prod.ID_VENDEDOR).Distinct().Count() == 1)
            {
                var conn = Database.GetConnection();
                using (conn.Lock())
                {
                    var vendedor = conn.FindInCache<VENDEDOR>(PedidoProdutos().FirstOrDefault()?.ID_VENDEDOR ?? new Guid());
                    return vendedor;
                }
            }

            return null;
        }
        
        internal void AtualizaVendedor(VENDEDOR vendedor)
        {
            // Kept in the session as well, for the order's header, as the purchase order is.
            S.Instance.Vendedor = vendedor;
            foreach (var prod in PedidoProdutos())
            {
                // A null seller is stored as Guid.Empty on each product, and nothing is persisted
                // here.
                prod.ID_VENDEDOR = vendedor?.VENDEDOR_ID ?? Guid.Empty;
            }
        }

        //Retorna Supervisor em comum dos produtos
        internal SUPERVISOR SupervisorComumDoSubpedido()
        {
            // Same agreement rule as the seller: one shared ID_SUPERVISOR or null.
            if (PedidoProdutos().Select(prod => prod.ID_SUPERVISOR).Distinct().Count() == 1)
            {
                var conn = Database.GetConnection();
                using (conn.Lock())
                {
                    var supervidor = conn.FindInCache<SUPERVISOR>(PedidoProdutos().FirstOrDefault()?.ID_SUPERVISOR ?? new Guid());
                    return supervidor;
                }
            }

            return null;
        }

        internal void AtualizaSupervisor(SUPERVISOR supervisor)
        {
            // S.Instance receives the supervisor before the products, in the same order as
            // AtualizaVendedor. A null supervisor becomes Guid.Empty on each product.
            S.Instance.Supervisor = supervisor;
            foreach (var prod in PedidoProdutos())
            {
                prod.ID_SUPERVISOR = supervisor?.SUPERVISOR_ID ?? Guid.Empty;
            }
        }



        /// <summary>
        /// Obtém a ordem de compra dos produtos do subpedido.
        /// </summary>
        /// <returns>Ordem de compra do subpedido.</returns>
        internal string OrdemDeCompraDoSubpedido()
        {
            // Returns null when products differ or the sub-order is empty, and also when all of
            // them share a null value.
            if (PedidoProdutos().Select(prod => prod.ORDEMC).Distinct().Count() == 1)
            {
                return PedidoProdutos().FirstOrDefault().ORDEMC;
            }

            return null;
        }

        internal void AtualizaOrdemDeCompra(string ordemDeCompra)
        {
            // S.Instance gets the raw string, null included, and each product then receives the
            // same value.
            S.Instance.OrdemDeCompra = ordemDeCompra;
            foreach (var prod in PedidoProdutos())
            {
                prod.ORDEMC = ordemDeCompra;
            }
        }

        /// <summary>
        /// Obtém as observações dos produtos do subpedido.
        /// </summary>
        /// <returns>Observações do subpedido.</returns>
        internal string ObservacoesDoSubpedido()
        {
            // Same agreement rule. ValidaRegrasDeDescontoDoSubpedido measures this result against
            // the observation length limit.
            if (PedidoProdutos().Select(prod => prod.PEDIDO_OBS).Distinct().Count() == 1)
            {
                return PedidoProdutos().FirstOrDefault().PEDIDO_OBS;
            }

            return null;
        }
        
        internal void AtualizaObservacoes(string pedidoObservacao)
        {
            // S.Instance and every product receive the same observation text.
            S.Instance.Observacoes = pedidoObservacao;
            foreach (var prod in PedidoProdutos())
            {
                prod.PEDIDO_OBS = pedidoObservacao;
            }
        }
        
        public Gateway PagamentoGateway
        {
            get
            {
                // Gateway, token and token date follow the same agreement rule as the billing
                // fields. The fallbacks Gateway.None, null and default(DateTime) cover both mixed
                // values and an empty sub-order.
                if (PedidoProdutos().ToList().Select(g => g.PAGAMENTOGATEWAY).Distinct().Count() == 1)
                    return PedidoProdutos().FirstOrDefault().PAGAMENTOGATEWAY;

                return Gateway.None;

            }
            set
            {
                // The payment setters write to every product without touching S.Instance and
                // without persisting anything.
                foreach (var pp in PedidoProdutos())
                    pp.PAGAMENTOGATEWAY = value;
            }
        }
        public string PagamentoToken
        {
            get
            {
                if (PedidoProdutos().ToList().Select(g => g.PAGAMENTOTOKEN).Distinct().Count() == 1)
                    return PedidoProdutos().FirstOrDefault().PAGAMENTOTOKEN;

                return null;

            }
            set
            {
                foreach (var pp in PedidoProdutos())
                    pp.PAGAMENTOTOKEN = value;
            }
        }
        public DateTime PagamentoTokenData
        {
            get
            {
                if (PedidoProdutos().ToList().Select(g => g.PAGAMENTOTOKENDATA).Distinct().Count() == 1)
                    return PedidoProdutos().FirstOrDefault().PAGAMENTOTOKENDATA;

                return default(DateTime);

            }
            set
            {
                foreach (var pp in PedidoProdutos())
                    pp.PAGAMENTOTOKENDATA = value;
            }
        }

        /// <summary>
        /// Valida regras de desconto para os produtos
        /// </summary>
        /// <param name="mensagemDeErro">Mensagem de erro caso algum produto não atenda às regras de desconto.</param>
        /// <returns><c>true</c> quando o subpedido respeita as regras de desconto; do contrário, <c>false</c>.</returns>
        internal bool ValidaRegrasDeDescontoDoSubpedido(out string mensagemDeErro)
        {
            // Checks run in a fixed order, and the first failure returns false with its message.
            // mensagemDeErro starts as AppResources.Nenhum, so a true result still carries a
            // value. The location ID is read here from the first product and reused by the later
            // rule queries.
            mensagemDeErro = AppResources.Nenhum;
            var estoqueLocId = PedidoProdutos().FirstOrDefault().ID_ESTOQUELOC;

            //Permitir Editar Preço
            //Desconto Automático Máximo
            if (S.Instance.Configuracao.OptEditarPreco_AltPedDescAut != 0)
            {
                // Only sale lines count. The setting is the percentage of the table-price total
                // that the actual total must reach. With 90, a table total of 1000 and an actual
                // total of 850, 850 is below 900 and the check fails; 920 would pass.
                var totaltabela = PedidoProdutos().Where(g => g.ID_PEDPRODOPERACAO == Operacao.Venda).Sum(h => h.QUANTIDADE * h.PRECOTAB);
                var totalapurado = PedidoProdutos().Where(h => h.ID_PEDPRODOPERACAO == Operacao.Venda).Sum(h => h.QUANTIDADE * h.PRECOUNIT);

                if (totalapurado < (totaltabela * S.Instance.Configuracao.OptEditarPreco_AltPedDescAut / 100))
                {
                    mensagemDeErro = S.Instance.Configuracao.OptEditarPreco_AltPedDescAutMsg;
                    return false;
                }
            }

            //Regras Para pedidos com operações diferentes
            //Bloqueia se maior que pedido
            //Bloqueia se percentual do pedido for maior que permitido
            if ((S.Instance.Configuracao.OptTroca_BloqMaiorPedido || S.Instance.Configuracao.OptBonif_BloqMaiorPedido || S.Instance.Configuracao.OptComodato_BloqMaiorPedido || S.Instance.Configuracao.OptBrinde_BloqMaiorPedido || S.Instance.Configuracao.OptTroca_BloqPercMaiorPed || S.Instance.Configuracao.OptBonif_BloqPercMaiorPed || S.Instance.Configuracao.OptComodato_BloqPercMaiorPed || S.Instance.Configuracao.OptBrinde_BloqPercMaiorPed)) {
                // These totals are computed only when at least one of the eight blocking options
                // is set. Each operation is then compared with the sale total.
                var totalVenda = Negociacao().TotalPorOperacao(Operacao.Venda);
                var totalBonif = Negociacao().TotalPorOperacao(Operacao.Bonificacao);
                var totalTroca = Negociacao().TotalPorOperacao(Operacao.Troca);
                var totalComodato = Negociacao().TotalPorOperacao(Operacao.Comodato);
                var totalBrinde = Negociacao().TotalPorOperacao(Operacao.Brinde);
                var totalBonifSemKit = Negociacao().TotalPorOperacao(Operacao.Bonificacao, true);

                // Totals under 0.01 count as absent. Example: sale 100 and troca 100 block, since
                // troca is not below sale; troca 99.99 passes this rule.
                if (S.Instance.Configuracao.OptTroca_BloqMaiorPedido && totalTroca >= (decimal)0.01 && totalTroca >= totalVenda) {
                    mensagemDeErro = AppResources.ValorTrocaExPed;
                    return false;
                }
                // The sale total must also be at least 0.01, which keeps the division defined.
                // Example: troca 30 against sale 200 gives 15%, which fails when the limit is 10.
                if (S.Instance.Configuracao.OptTroca_BloqPercMaiorPed && totalTroca >= (decimal)0.01 && totalVenda >= (decimal)0.01 && 100 * totalTroca / totalVenda > S.Instance.Configuracao.OptTroca_BloqPercMaiorPedVlr) {
                    mensagemDeErro = AppResources.ValorTrocaExLim;
                    return false;
                }
                if (S.Instance.Configuracao.OptBonif_BloqMaiorPedido && totalBonif >= (decimal)0.01 && totalBonif >= totalVenda) {
                    mensagemDeErro = AppResources.ValorBonifExPed;
                    return false;
                }
                // With this option, the percentage rule uses the bonification total computed with
                // the extra true argument. The rule just above, which compares bonification with
                // the whole sale, always uses the full bonification total.
                if (S.Instance.Configuracao.OptBonif_IgnKitBloqMPed) {
                    if (S.Instance.Configuracao.OptBonif_BloqPercMaiorPed && totalBonifSemKit >= (decimal)0.01 && totalVenda >= (decimal)0.01 && 100 * totalBonifSemKit / totalVenda > S.Instance.Configuracao.OptBonif_BloqPercMaiorPedVlr) {
                        mensagemDeErro = AppResources.ValorBonifExLim;
                        return false;
                    }
                } else {
                    if ( S.Instance.Configuracao.OptBonif_BloqPercMaiorPed && totalBonif >= (decimal)0.01 && totalVenda >= (decimal)0.01 && 100 * totalBonif / totalVenda > S.Instance.Configuracao.OptBonif_BloqPercMaiorPedVlr) {
                        mensagemDeErro = AppResources.ValorBonifExLim;
                        return false;
                    }
                }
                if (S.Instance.Configuracao.OptComodato_BloqMaiorPedido && totalComodato >= (decimal)0.01 && totalComodato >= totalVenda) {
                    mensagemDeErro = AppResources.ValorComodExPed;
                    return false;
                }
                if (S.Instance.Configuracao.OptComodato_BloqPercMaiorPed && totalComodato >= (decimal)0.01 && totalVenda >= (decimal)0.01 && 100 * totalComodato / totalVenda > S.Instance.Configuracao.OptComodato_BloqPercMaiorPedVlr) {
                    mensagemDeErro = AppResources.ValorComodExLim;
                    return false;
                }
                if (S.Instance.Configuracao.OptBrinde_BloqMaiorPedido && totalBrinde >= (decimal)0.01 && totalBrinde >= totalVenda) {
                    mensagemDeErro = AppResources.ValorBrindExPed;
                    return false;
                }
                if (S.Instance.Configuracao.OptBrinde_BloqPercMaiorPed && totalBrinde >= (decimal)0.01 && totalVenda >= (decimal)0.01 && 100 * totalBrinde / totalVenda > S.Instance.Configuracao.OptBrinde_BloqPercMaiorPedVlr) {
                    mensagemDeErro = AppResources.ValorBrindExLim;
                    return false;
                }
            }

            // This check sits outside the option block above. It compares the brinde total with
            // Total_FlexPos whenever its own option is set.
            if (S.Instance.Configuracao.OptBrinde_ValMaiorFlexPos && Negociacao().TotalPorOperacao(Operacao.Brinde) > Negociacao().Total_FlexPos) {
                mensagemDeErro = AppResources.ValorBrindMaiorFlex;
                return false;
            }
            
            var conn = Database.GetConnection();

            List<Guid> bonifsReqOutroSubgrupo;
            using (conn.Lock())
            {
                // Loads the IDs of the subgroups whose REQOUTROSUB is 1, once per validation.
                bonifsReqOutroSubgrupo = conn.Table<PRODSUBGRUPO>().Where(g => g.REQOUTROSUB == 1).ToList().Select(h => h.PRODSUBGRUPO_ID).ToList();
            }
            // Fails when the sub-order holds at least one product from those subgroups and no
            // product from any other subgroup. An empty sub-order passes, because the first count
            // is zero.
            if (PedidoProdutos().Count(h => bonifsReqOutroSubgrupo.Contains(h.ID_PRODSUBGRUPO)) > 0 && PedidoProdutos().Count(h => !bonifsReqOutroSubgrupo.Contains(h.ID_PRODSUBGRUPO)) == 0)
            {
                mensagemDeErro = AppResources.ProdPedNaoSep;
                return false;
            }

            // Collects the distinct (subgroup, operation) pairs of the sub-order. Only the
            // subgroups that appear under the sale operation become parameters of the rule query.
            var subgruposXoperacaoDoPedido = PedidoProdutos().Select(h => new Infrastructure.Tuple<Guid, Guid>(h.ID_PRODSUBGRUPO, h.ID_PEDPRODOPERACAO)).Distinct().ToList();
            var subgruposXoperacaoDoPedidoQueRequeremOutroGrupo = subgruposXoperacaoDoPedido.Where(h => h.Item2 == Operacao.Venda).Select(h => h.Item1).Distinct().ToList();

            // Builds one placeholder per parameter. For three subgroups, new String('?', 3) gives
            // ???, and its characters joined with commas give ?,?,?.
            var oPerParam = String.Join(",", new String('?', subgruposXoperacaoDoPedidoQueRequeremOutroGrupo.Count).ToCharArray());

            List<Infrastructure.Tuple<Guid, Guid, Guid>> subgruposXoperacaoBloqueados;
            using (conn.Lock())
            {
                // The rules are the PRDSGBLQPRDSG rows: Item1 the sale subgroup, Item2 the
                // subgroup it blocks, Item3 the operation under which it is blocked.
                subgruposXoperacaoBloqueados = conn.Query<Infrastructure.Tuple<Guid, Guid, Guid>>("SELECT ID_PRODSUBGRUPO1 AS Item1, ID_PRODSUBGRUPO2 AS Item2, ID_PEDPRODOPERACAO AS Item3 FROM PRDSGBLQPRDSG WHERE ID_PRODSUBGRUPO1 IN (" + oPerParam + ")", subgruposXoperacaoDoPedidoQueRequeremOutroGrupo.Cast<object>().ToArray());
            }
            // A rule blocks when the sub-order also contains its Item2 subgroup under its Item3
            // operation. Example: a sale of subgroup A with a rule (A, B, troca) fails when some
            // product of B is under troca. Only the first matching rule is reported.
            var subgruposXoperacaoBloqueado = subgruposXoperacaoBloqueados.FirstOrDefault(h => subgruposXoperacaoDoPedido.Any(b => h.Item2 == b.Item1 && h.Item3 == b.Item2));
            if (subgruposXoperacaoBloqueado != null)
            {
                // Descriptions are read without the cache and fall back to AppResources.ND when
                // not found.
                var subgrupoOriginal = Database.GetPropertyValueFromId<PRODSUBGRUPO>(nameof(PRODSUBGRUPO.DESCRICAO), subgruposXoperacaoBloqueado.Item1, UseCache: false) ?? AppResources.ND;
                var subgrupoExigido = Database.GetPropertyValueFromId<PRODSUBGRUPO>(nameof(PRODSUBGRUPO.DESCRICAO), subgruposXoperacaoBloqueado.Item2, UseCache: false) ?? AppResources.ND;
                var operacao = Operacao.GetOperacaoDesc(subgruposXoperacaoBloqueado.Item3);
                mensagemDeErro = string.Format(AppResources.ProdsubgrupoBloqProdsubgrupoOperacao, subgrupoExigido, operacao, subgrupoOriginal);
                return false;
            }


            // Checks only groups of products that carry both a non-empty ID_CLIDSCGPRD and a group
            // ID. Each such group's total from TotalPorProdGrupo must reach the minimum that
            // getMinOrderValue returns for it.
            var totalPorGrupo = Negociacao().TotalPorProdGrupo();
            foreach (var grupo in PedidoProdutos().Where(prodg => prodg.ID_CLIDSCGPRD != Guid.Empty && prodg.ID_PRODGRUPO != Guid.Empty).GroupBy(prodg => prodg.ID_PRODGRUPO).ToList().Select(g => g.Key).ToList())
            {
                var grupoMin = S.Instance.d().getMinOrderValue(grupo);

                if (grupoMin > totalPorGrupo[grupo])
                {
                    mensagemDeErro = string.Format(AppResources.GrupoRequerValorDesc, grupo, grupoMin.ToString(TerminalParams.Instance.GetAppNumericFormat()));
                    return false;
                }
            }

            using (conn.Lock())
            {
                // Selects rows for every location (Guid.Empty) or for this sub-order's location,
                // loaded when either minimum is positive. The comparison below uses PEDMIN.
                var prodGrpEstLocs = conn.Table<PRDGRPESTLOC>().Where(h => (h.PEDMIN > 0 || h.PEDMININI > 0) && h.ID_PRODGRUPO != Guid.Empty && (h.ID_ESTOQUELOC == Guid.Empty || h.ID_ESTOQUELOC == estoqueLocId)).ToList();
                if (prodGrpEstLocs.Count > 0)
                {
                    foreach (var rgl in prodGrpEstLocs)
                    {
                        var quantidadeDoGrupoNoEstoque = Negociacao().TotalPorProdGrupo(rgl.ID_PRODGRUPO);
                        // A group absent from the sub-order has a total of 0 and is not checked.
                        // Example: PEDMIN 500 fails with a group total of 300; totals of 0 or 600
                        // pass.
                        if (quantidadeDoGrupoNoEstoque > 0 && quantidadeDoGrupoNoEstoque < rgl.PEDMIN)
                        {
                            mensagemDeErro = string.Format(AppResources.ValorGrupInfMinEst, conn.Find<PRODGRUPO>(rgl.ID_PRODGRUPO)?.DESCRICAO, rgl.PEDMIN);
                            return false;
                        }
                    }
                }
            }

            //Paramentros de financeiro
            var exigeCondPgto = S.Instance.Configuracao.OptFinanceiro_CondPgto;
            var exigePortador = S.Instance.Configuracao.OptFinanceiro_Portador;
            // Guid.Empty counts as the sale operation, so an order with no operation set keeps
            // both requirements. Any other operation clears them.
            if (!(S.Instance.PedProdOperacaoID).In(new Guid(), Operacao.Venda))
            {
                //se não for operação de venda (0000...) ignora parametros que exigem prenchimento de cond pgto/form. pgto
                exigeCondPgto = false;
                exigePortador = false;
            }
            bool precisaSetarCondOuPortador = false;
            // When any non-sale operation is enabled and the order's operation is comodato, a
            // condition is required only if the comodato option also asks for one. Otherwise
            // exigeCondPgto is used as it is.
            if (S.Instance.Configuracao.OptPedido_UsarTroca || S.Instance.Configuracao.OptPedido_UsarBonif || S.Instance.Configuracao.OptPedido_UsarComodato || S.Instance.Configuracao.OptPedido_UsarBrinde)
            {
                if (S.Instance.PedProdOperacaoID == Operacao.Comodato)
                {
                    precisaSetarCondOuPortador |= exigeCondPgto && S.Instance.Configuracao.OptComodato_CondPagto;//Se operação permite comodato e parametro de comodato exige cond pgto
                }
                else
                {
                    precisaSetarCondOuPortador |= exigeCondPgto;
                }
            }
            else
            {
                precisaSetarCondOuPortador |= exigeCondPgto;
            }
            // The block below also runs when a carrier is required, when the billing date comes
            // from configuration, or when the location's billing uses a date.
            precisaSetarCondOuPortador |= exigePortador;
            precisaSetarCondOuPortador |= S.Instance.Configuracao.OptFinanceiro_DataFaturamento;
            precisaSetarCondOuPortador |= this.EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento;

            // Each check below builds a fresh set of billing options from the products. Options
            // that differ between products therefore read as null or unset here.
            if (precisaSetarCondOuPortador)
            {
                if (exigeCondPgto && this.OpcoesDeFaturamento().Condicao == null)
                {
                    mensagemDeErro = AppResources.VoceDeveEscCondPgto;
                    return false;
                }
                if (exigePortador && this.OpcoesDeFaturamento().Portador == null)
                {
                    mensagemDeErro = AppResources.VoceDeveEscFormaPgto;
                    return false;
                }

                //saber se esta expirada
                if (this.OpcoesDeFaturamento().Condicao != null)
                {
                    // Tests the chosen condition's VALIDADE with IsDateValid(inverse: true); a
                    // false result fails as an expired condition.
                    if (!this.OpcoesDeFaturamento().Condicao.VALIDADE.IsDateValid(inverse: true))
                    {
                        mensagemDeErro = AppResources.CondPgtoVencida;
                        return false;
                    }
                }

                // A week is required only when neither date mode is active, the location's billing
                // uses a week, and no week is set on the products (Semana 0).
                if (!this.EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento && !S.Instance.Configuracao.OptFinanceiro_DataFaturamento && this.EstoqueControllerDoSubPedido().Faturamento.UsarSemanaFaturamento != 0 && this.OpcoesDeFaturamento().Semana == 0)
                {
                    mensagemDeErro = AppResources.VoceDeveEscPeriodoFat;
                    return false;
                }


                //verifica datafatprod (realizar antes das validacoes de datafatcond [data mais restritiva em caso de conflito])
                if (S.Instance.Configuracao.OptFinanceiro_DataFatProd)
                {
                    // Each product's own window applies. A billing date on the 10th fails for a
                    // product whose window runs from the 12th to the 20th.
                    foreach (var prPed in PedidoProdutos())
                    {
                        if (OpcoesDeFaturamento().Data < prPed.DTINIFAT || OpcoesDeFaturamento().Data > prPed.DTFIMFAT)
                        {
                            mensagemDeErro = AppResources.DataFatProdInc;
                            return false;
                        }
                    }
                }

                // The location's billing date range includes both of its ends.
                if (EstoqueControllerDoSubPedido().Faturamento.UsarDataFaturamento)
                {
                    //Data Faturamento foi ativado para Condicao e precisa estar no range definido entre Inicio e Fim.

                            if (OpcoesDeFaturamento().Data < EstoqueControllerDoSubPedido().Faturamento.DataInicio || OpcoesDeFaturamento().Data > EstoqueControllerDoSubPedido().Faturamento.DataFim)
                            {
                                mensagemDeErro = AppResources.DataFatForaIntPerm;
                                return false;
                            }
                }


                // A billing date before today fails; today itself passes.
                if (S.Instance.Configuracao.OptFinanceiro_DataFaturamento)
                {
                    //Data Faturamento foi ativado para Cliente e a data selecionada será o dia de hoje.
                            if (OpcoesDeFaturamento().Data < DateTime.Today)
                            {
                                mensagemDeErro = AppResources.DataFatForaIntPerm;
                                return false;
                            }
                }

                // A condition with SOMENTEORC set fails unless S.Instance.Orcamento is true.
                if (OpcoesDeFaturamento().Condicao.SOMENTEORC && !S.Instance.Orcamento)
                {
                    mensagemDeErro = AppResources.PedCondPgtoSomenteOrc;
                    return false;
                }

                // For sale orders, with Guid.Empty counting as sale, the gross total must reach
                // the condition's VALORMIN.
                if ((S.Instance.PedProdOperacaoID).In(new Guid(), Operacao.Venda))
                {
                    if (Negociacao().TotalBruto < OpcoesDeFaturamento().Condicao.VALORMIN)
                    {
                        mensagemDeErro = AppResources.PedCondPgtoValorMin;
                        return false;
                    }
                }

            }

            // The price table from S.Instance and the payment condition from the first product
            // select the rules for the group, subgroup and cap checks that follow.
            var TABPRECOID = S.Instance.IDTabPreco;
            var CONDPGTOID = PedidoProdutos().FirstOrDefault().ID_COND_PGTO;

            List<PRDG_CPGTO> pgr;
            // With a location, rules for all locations (Guid.Empty) and for this one apply.
            // Without a location, the location column is ignored.
            if (EstoqueLocDoSubpedido() != Guid.Empty)
            {
                pgr = conn.Table<PRDG_CPGTO>().Where(h => h.ID_TABPRECO == TABPRECOID && h.ID_COND_PGTO == CONDPGTOID && (h.ID_ESTOQUELOC == Guid.Empty || h.ID_ESTOQUELOC == estoqueLocId)).ToList();
            }else {
                pgr = conn.Table<PRDG_CPGTO>().Where(h => h.ID_TABPRECO == TABPRECOID && h.ID_COND_PGTO == CONDPGTOID).ToList();
            }
            // If any selected row demands all groups, every group in the sub-order must appear
            // among the rows. Example: groups G1 and G2 with rows only for G1 leave G2 unused, and
            // the single-name message is built.
            if (pgr.Any(h => h.EXIGETODOSGRUPOS))
            {
                var gruposDoPedidoNaoUtilizados = PedidoProdutos().Cast<PedidoProduto>().Select(h => h.ID_PRODGRUPO).Distinct().Except(pgr.Select(d => d.ID_PRODGRUPO));
                if (gruposDoPedidoNaoUtilizados.Count() > 0)
                {
                    // Group names are filtered in memory from the full PRODGRUPO table.
                    var dados = conn.Table<PRODGRUPO>().AsEnumerable().Where(g => gruposDoPedidoNaoUtilizados.Contains(g.PRODGRUPO_ID)).Select(h => h.DESCRICAO);
                    if (gruposDoPedidoNaoUtilizados.Count() == 1)
                    {
                        mensagemDeErro = string.Format(AppResources.PedCondPgtoExigGrupoSpace, dados.FirstOrDefault());
                    }
                    else
                    {
                        mensagemDeErro = string.Format(AppResources.PedCondPgtoExigGrupos, string.Join(", ", dados));
                    }
                    return false;
                }
            }

            List<PRDSG_CPGTO> psgr;
            if (EstoqueLocDoSubpedido() != Guid.Empty)
            {
                psgr = conn.Table<PRDSG_CPGTO>().Where(h => h.ID_TABPRECO == TABPRECOID && h.ID_COND_PGTO == CONDPGTOID && (h.ID_ESTOQUELOC == Guid.Empty || h.ID_ESTOQUELOC == estoqueLocId)).ToList();
            }
            else
            {
                psgr = conn.Table<PRDSG_CPGTO>().Where(h => h.ID_TABPRECO == TABPRECOID && h.ID_COND_PGTO == CONDPGTOID).ToList();
            }
            // Subgroups follow the same all-or-nothing rule against PRDSG_CPGTO rows, with their
            // own messages.
            if (psgr.Any(h => h.EXIGETODOSGRUPOS))
            {
                var subgruposDoPedidoNaoUtilizados = PedidoProdutos().Cast<PedidoProduto>().Select(h => h.ID_PRODSUBGRUPO).Distinct().Except(psgr.Select(d => d.ID_PRODSUBGRUPO));
                if (subgruposDoPedidoNaoUtilizados.Count() > 0)
                {
                    var dados = conn.Table<PRODSUBGRUPO>().AsEnumerable().Where(g => subgruposDoPedidoNaoUtilizados.Contains(g.PRODSUBGRUPO_ID)).Select(h => h.DESCRICAO);
                    if (subgruposDoPedidoNaoUtilizados.Count() == 1)
                    {
                        mensagemDeErro = string.Format(AppResources.PedCondPgtoSubExigGrup, dados.FirstOrDefault());
                    }
                    else
                    {
                        mensagemDeErro = string.Format(AppResources.PedCondPgtoExigSubgrupos, string.Join(", ", dados));
                    }
                    return false;
                }
            }


            // Each PRDGBCPGTO row caps one group's total under this table, condition and location.
            // Groups whose total exceeds VLRMBLQ are named in the message.
            var bq = conn.Table<PRDGBCPGTO>().Where(h =>
                             h.ID_TABPRECO == TABPRECOID &&
                             h.ID_COND_PGTO == CONDPGTOID &&
                             (h.ID_ESTOQUELOC == Guid.Empty || h.ID_ESTOQUELOC == estoqueLocId))
                             .ToList();
            if (bq.Any())
            {
                // Example: VLRMBLQ 1000 with a group total of 1200 fails; exactly 1000 passes.
                var bloc = bq.AsEnumerable().Where(h => Negociacao().TotalPorProdGrupo(h.ID_PRODGRUPO) > h.VLRMBLQ).Select(h => h.ID_PRODGRUPO);
                if (bloc.Count() > 0)
                {
                    var dados = conn.Table<PRODGRUPO>().AsEnumerable().Where(g => bloc.Contains(g.PRODGRUPO_ID)).Select(h => h.DESCRICAO);
                    if (bloc.Count() == 1)
                    {
                        mensagemDeErro = string.Format(AppResources.PedCondPgtoExigGrupoSpace, dados.FirstOrDefault());
                    }
                    else
                    {
                        mensagemDeErro = string.Format(AppResources.PedCondPgtoExigGrupos, string.Join(", ", dados));
                    }
                    return false;
                }
            }

            if ((S.Instance.PedProdOperacaoID).In(new Guid(), Operacao.Venda))
            {
                // The configured minimum order applies only to sale orders, with Guid.Empty
                // counting as sale.
                if (Negociacao().TotalBruto < S.Instance.Configuracao.OptFinanceiro_PedidoMinimo)
                {
                    mensagemDeErro = AppResources.PedValorPedidoMinimo;
                    return false;
                }
            }
            
            if (S.Instance.ClienteZonas.Count > 0)
            {
                // Every zone's PEDMIN must be met, so in effect the largest one decides.
                foreach (var z in S.Instance.ClienteZonas)
                {
                    if (Negociacao().TotalBruto < z.PEDMIN)
                    {
                        mensagemDeErro = AppResources.PedValorPedMinMenorZonaCli;
                        return false;
                    }

                }
            }

            //Parametros de Representante
            //Valor Mínimo Representante
            if (S.Instance.Configuracao.OptPedido_RepresLimPed)
            {
                // Totals per representative, leaving out products that have no representative.
                var represUsadosPedido = this.Negociacao().TotalPorRepres().Where(g => g.Key != Guid.Empty).ToList();
                if (represUsadosPedido.Count > 0)
                {
                    List<CLIREPRES> repclienteini = null;
                    List<REPRESPEDMIN> repuf = null;
                    List<REPRES> represCadastrados = null;
                    using (conn.Lock())
                    {
                        // CLIREPRES links are loaded only when the first-order option is on;
                        // otherwise repclienteini stays null.
                        if (S.Instance.Configuracao.OptPedido_RepresLimPedIni)
                        {
                            repclienteini = conn.Table<CLIREPRES>().Where(h => h.ID_CLIENTE == S.Instance.Cliente.CLIENTE_ID).ToList();
                        }
                        repuf = conn.Table<REPRESPEDMIN>().Where(represped => (represped.ID_ESTOQUELOC == Guid.Empty || represped.ID_ESTOQUELOC == estoqueLocId) &&
                            (represped.ID_UF == Guid.Empty || represped.ID_UF == S.Instance.Cliente.ID_UF)).ToList();
                        // Keeps rows with no city or with a city equal to the client's, ignoring
                        // case and accents. Rows are then ordered by location, UF and city, all
                        // descending, and the loops below take the first row found for each
                        // representative.
                        repuf = repuf.Where(g => string.IsNullOrEmpty(g.CIDADE) || g.CIDADE.CompareCaseAndAccentInsensitive(S.Instance.Cliente.CIDADE) == 0)
                            .OrderByDescending(g => g.ID_ESTOQUELOC).ThenByDescending(g => g.ID_UF).ThenByDescending(g => g.CIDADE).ToList();
                        represCadastrados = conn.Table<REPRES>().ToList();
                    }

                    foreach (var repres in represUsadosPedido)
                    {
                        // repIni is true only when the first-order option is on and the client has
                        // no CLIREPRES link to this representative. With the option off,
                        // repclienteini is null, Find is skipped and the expression yields false.
                        var repIni = repclienteini?.Find(h => h.ID_REPRES == repres.Key) == null ? (S.Instance.Configuracao.OptPedido_RepresLimPedIni ? true : false) : false ;
                        var represCadastro = represCadastrados.Find(h => h.REPRES_ID == repres.Key);
                        // The registered minimum is VLPEDMININI for a first order and VLPEDMIN
                        // otherwise, and 0 when the representative is not registered.
                        var vlped = repIni ? represCadastro?.VLPEDMININI ?? 0 : represCadastro?.VLPEDMIN ?? 0;
                        var repidini = repres.Key;
                        if (repIni)
                        {
                            // With the matching option, the first regional row for this
                            // representative replaces the registered minimum. Without such a row,
                            // the registered value stays.
                            if (S.Instance.Configuracao.OptEditarPreco_LimiteMinPriCot)
                            {
                                foreach (var regpedmin in repuf)
                                {
                                    if (regpedmin.ID_REPRES == repidini)
                                    {
                                        vlped = regpedmin?.PEDMININI ?? 0;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (S.Instance.Configuracao.OptEditarPreco_LimiteMinCot)
                            {
                                foreach (var regpedmin in repuf)
                                {
                                    if (regpedmin.ID_REPRES == repidini)
                                    {
                                        vlped = regpedmin?.PEDMIN ?? 0;
                                        break;
                                    }
                                }
                            }
                        }

                        // The sub-order's gross total is checked against each representative's
                        // minimum. The first-order case gets a different message.
                        if (Negociacao().TotalBruto < vlped)
                        {
                            if (repIni)
                            {
                                mensagemDeErro = AppResources.ValorPedMenorFabricas;
                            }
                            else
                            {
                                mensagemDeErro = AppResources.ValorPedInfFabricas;
                            }
                            return false;
                        }
                    }
                }
            }

            List<PRODGRPESPCONC> resumo;
            using (conn.Lock())
            {
                // Special-group rules for the client's concept. When there are none, the whole
                // block is skipped.
                resumo = conn.Table<PRODGRPESPCONC>().Where(h => h.ID_CLICONCEITO == S.Instance.Cliente.ID_CLICONCEITO).ToList();
            }

            if (resumo.Count > 0)
            {
                // Quantities and values per special group, keyed by group ID, from the search and
                // negotiation helpers.
                var QNT_GRP_ESP = this.Pesquisa().QuantidadePorGruposEspeciais();

                var vlrgrupoprod = Negociacao().TotalPorProdGrupoEsp();
                var array = resumo.Where(h => QNT_GRP_ESP.Keys.Contains(h.ID_CLICONCEITO) || h.OBRIGATORIO != 0);
                // If any selected row has REQVALIDTODOSGRPESP set, every rule of the concept is
                // checked, not only the selected ones.
                var validaTodos = array.Count(h => h.REQVALIDTODOSGRPESP != 0) > 0;

                // A row that needs another special group fails when the concept has fewer than two
                // rules. The message names that row's group.
                if (array.Count(h => h.REQUEROUTROGRUPOESPECIAL != 0) > 0 && resumo.Count < 2)
                {
                    using (conn.Lock())
                    {
                        var PRODGRPESPCONC = array.FirstOrDefault(h => h.REQUEROUTROGRUPOESPECIAL != 0);
                        mensagemDeErro = string.Format(AppResources.ProdutosNaoVendSep, conn.Find<PRODGRPESP>(PRODGRPESPCONC.ID_PRODGRPESP)?.DESCRICAO);
                    }
                    return false;
                }

                if (validaTodos)
                {
                    array = resumo;
                }
                foreach (var resumoQtd in array)
                {
                    // The quantity test runs first, and the value test runs for the same row only
                    // when the quantity test passes. The first failing row ends validation.
                    if (resumoQtd.QTDMINOBRIGATORIA < QNT_GRP_ESP[resumoQtd.ID_PRODGRPESP])
                    {
                        using (conn.Lock())
                        {
                            mensagemDeErro = string.Format(AppResources.PedQntMinParaNaoAting, resumoQtd.QTDMINOBRIGATORIA.ToString(S.Instance.Estoque.Format), conn.Find<PRODGRPESP>(resumoQtd.ID_PRODGRPESP)?.DESCRICAO);
                        }
                        return false;
                    }
                    else if (resumoQtd.VALORMINOBRIGATORIO < vlrgrupoprod[resumoQtd.ID_PRODGRPESP])
                    {
                        using (conn.Lock())
                        {
                            mensagemDeErro = string.Format(AppResources.PedValorMinParaNaoAting, resumoQtd.VALORMINOBRIGATORIO.ToString(TerminalParams.Instance.GetAppNumericFormat()), conn.Find<PRODGRPESP>(resumoQtd.ID_PRODGRPESP)?.DESCRICAO);
                        }
                        return false;
                    }
                }

            }

            using (conn.Lock())
            {
                // Representatives present in the sub-order, taken from the search helper's
                // per-representative quantities.
                var repblqrepress = this.Pesquisa().QuantidadePorRepres().Select(h => h.Key).ToList();

                // A REPBLQREPRES row blocks when both of its representatives are present. Only the
                // first such row is reported.
                var repblqres = conn.Table<REPBLQREPRES>().Where(h => (h.ID_ESTOQUELOC == Guid.Empty || h.ID_ESTOQUELOC == estoqueLocId) && repblqrepress.Contains(h.ID_REPRES1) && repblqrepress.Contains(h.ID_REPRES2)).FirstOrDefault();
                if (repblqres != null)
                {
                    mensagemDeErro = string.Format(AppResources.PedFabNaoPodeConjunto, conn.Find<REPRES>(repblqres.ID_REPRES1)?.DESCRICAO, conn.Find<REPRES>(repblqres.ID_REPRES2)?.DESCRICAO);
                    return false;
                }
            }

            using (conn.Lock())
            {
                // Product groups follow the same pairing rule through PRDGBLQPRDG.
                var repblqgrupos = this.Pesquisa().QuantidadePorGrupos().Select(h => h.Key).ToList();

                var repblqprodg = (from r in conn.Table<PRDGBLQPRDG>()
                                   where (r.ID_ESTOQUELOC == Guid.Empty ||
                    r.ID_ESTOQUELOC == estoqueLocId) &&
                    repblqgrupos.Contains(r.ID_PRODGRUPO1) &&
                    repblqgrupos.Contains(r.ID_PRODGRUPO2)
                                   select r).FirstOrDefault();
                if (repblqprodg != null)
                {
                    mensagemDeErro = string.Format(AppResources.PedGrupoNaoPodeVendGrupo, conn.Find<PRODGRUPO>(repblqprodg.ID_PRODGRUPO1)?.DESCRICAO, conn.Find<PRODGRUPO>(repblqprodg.ID_PRODGRUPO2)?.DESCRICAO);
                    return false;
                }
            }


            // TotalFinal must reach Total_Minimo; both come from the negotiation helper.
            if (Negociacao().TotalFinal < Negociacao().Total_Minimo)
            {
                mensagemDeErro = AppResources.PedValTotalInfItens;
                return false;
            }

            if (S.Instance.Configuracao.OptFinanceiro_UsarParamFlex)
            {
                if (S.Instance.Configuracao.OptEditarPreco_LimiteFlexMinProd)
                {
                    decimal TFlex = Negociacao().Total_Flex;
                    // Any product whose minimum flex times quantity exceeds the total flex fails.
                    // Example: VALORFLEXMIN 2 with quantity 10 gives 20, which fails against a
                    // total flex of 15.
                    var flex = PedidoProdutos().Where(h => h.VALORFLEXMIN > 0 && h.VALORFLEXMIN * h.QUANTIDADE > TFlex).FirstOrDefault();
                    if (flex != null)
                    {
                        mensagemDeErro = AppResources.PedValTotalFlexInfItens;
                        return false;
                    }
                }
                // OptFinanceiro_UsarSldFlexPosPed decides which flex figure is checked.
                var valoraSerVerificado = S.Instance.Configuracao.OptFinanceiro_UsarSldFlexPosPed ? Negociacao().Total_FlexNeg : Negociacao().Total_Flex;
                // The balance test is skipped only when the value is above -0.009 and IgnSldFlex
                // is on; a value such as -0.005 counts as non-negative here. Otherwise, the value
                // plus the terminal amounts (crip only with its option) must reach FlexMinimo.
                if (!(valoraSerVerificado > (decimal)-0.009) || !S.Instance.Configuracao.OptFinanceiro_IgnSldFlex)
                {
                    if (valoraSerVerificado + TerminalParams.Instance.getDecimal(TerminalParams.badge) + TerminalParams.Instance.getDecimal(TerminalParams.verba) + TerminalParams.Instance.getDecimal(TerminalParams.summit) + TerminalParams.Instance.getDecimal(TerminalParams.etam) + (S.Instance.Configuracao.OptFinanceiro_UsarSldFlexNEnvPos ? TerminalParams.Instance.getDecimal(TerminalParams.crip) : 0) < S.Instance.Configuracao.OptFinanceiro_FlexMinimo)
                    {
                        mensagemDeErro = AppResources.PedSaldoFlexInsufFecharPed;
                        return false;
                    }
                }
                if (S.Instance.Configuracao.OptTroca_BloqFlexGrpProd)
                {
                    // Exchange groups assemble the same balance, using the exchange options.
                    valoraSerVerificado = 0;
                    if (S.Instance.Configuracao.OptTroca_UsarSldFlexPosPed)
                    {
                        valoraSerVerificado = Negociacao().Total_FlexNeg;
                    }
                    else
                    {
                        valoraSerVerificado = Negociacao().Total_Flex;
                        // 999999999 marks an ignored balance. After the terminal amounts are added
                        // it stays at or above that mark when they are not negative, and the group
                        // check below is then skipped.
                        if (valoraSerVerificado > (decimal)-0.009 && S.Instance.Configuracao.OptTroca_IgnSldFlex)
                            valoraSerVerificado = 999999999;

                    }
                    valoraSerVerificado += TerminalParams.Instance.getDecimal(TerminalParams.badge);
                    valoraSerVerificado += TerminalParams.Instance.getDecimal(TerminalParams.verba);
                    valoraSerVerificado += TerminalParams.Instance.getDecimal(TerminalParams.summit);
                    valoraSerVerificado += TerminalParams.Instance.getDecimal(TerminalParams.etam);
                    valoraSerVerificado += (S.Instance.Configuracao.OptTroca_UsarSldFlexNEnvPos ? TerminalParams.Instance.getDecimal(TerminalParams.crip) : 0);
                    
                    if (valoraSerVerificado < 999999999)
                    {
                        // Distinct groups of the exchange products, leaving out products that have
                        // no group.
                        var grupos = PedidoProdutos().Where(g => g.ID_PEDPRODOPERACAO == Operacao.Troca).Where(g => g.ID_PRODGRUPO != Guid.Empty).ToList().Select(h => h.ID_PRODGRUPO).Distinct().ToList();

                        using (conn.Lock())
                        {
                            foreach (var grpID in grupos)
                            {
                                var prodgrp = conn.Find<PRODGRUPO>(grpID);
                                var flexMin = prodgrp?.FLEXMIN ?? 0;
                                
                                // Each group's FLEXMIN must fit in the balance above FlexMinimo.
                                // Example: balance 500 and FlexMinimo 100 leave 400, so FLEXMIN
                                // 450 fails and 350 passes. A group not found reads as 0.
                                if (flexMin > (valoraSerVerificado - S.Instance.Configuracao.OptFinanceiro_FlexMinimo))
                                {
                                    mensagemDeErro = string.Format(AppResources.PedGrupoRequerFlexMin, prodgrp?.DESCRICAO ?? AppResources.naodisponivel, flexMin.ToString(TerminalParams.Instance.GetAppNumericFormat()));
                                    return false;
                                }
                            }
                        }
                    }
                }
            }


            // A nonzero result also clears the group discounts from the products before returning.
            // This check therefore changes prices, and a second call sees the cleared state.
            if(ValidaDescontosGrpProd() != 0)
            {
                mensagemDeErro = AppResources.HouveModifReDesc;
                limpaDescontosGrpProd();
                return false;
            }

            // Null observations, returned when products differ or none is set, make the length
            // comparison false, so the check passes.
            if (ObservacoesDoSubpedido()?.Length > S.Instance.Configuracao.OptPedido_TamObs)
            {
                mensagemDeErro = string.Format(AppResources.TamObsExcLimMax, S.Instance.Configuracao.OptPedido_TamObs);
                return false;
            }
            
            if (S.Instance.Configuracao.OptPedido_SuperEnvPedVend)
            {
                // Fails only when products share no seller and the table count read below is
                // positive. With no rows, a missing seller is accepted.
                if (VendedorComumDoSubpedido() == null)
                {
                    int vendedoresComs;
                    using (conn.Lock())
                    {
                        vendedoresComs = conn.Table<SUPERVISOR>().Count();
                    }
                    if (vendedoresComs > 0)
                    {
                        mensagemDeErro = AppResources.VoceDeveSelVen;
                        return false;
                    }
                }
            }

            if (S.Instance.Configuracao.OptCotacao_SupervisorAutCot)
            {
                // The supervisor rule mirrors the seller rule above.
                if (SupervisorComumDoSubpedido() == null)
                {
                    int supervisorsComs;
                    using (conn.Lock())
                    {
                        supervisorsComs = conn.Table<SUPERVISOR>().Count();
                    }
                    if (supervisorsComs > 0)
                    {
                        mensagemDeErro = AppResources.VoceDeveSelSup;
                        return false;
                    }
                }
            }

            // The quantity in open boxes must be a multiple of OptPed_NumCxAberta. Example: 6 per
            // box and 14 units leave 2, so 4 are missing and the plural message gets 4. With 11
            // units the remainder is 5, so 1 is missing and the singular message is used.
            if (S.Instance.Configuracao.OptPed_NumCxAberta > 1)
            {
                decimal qtdFora;
                if ((qtdFora = this.Pesquisa().QuantidadeEmCaixaAberta() % S.Instance.Configuracao.OptPed_NumCxAberta) != 0)
                {
                    if ((S.Instance.Configuracao.OptPed_NumCxAberta - qtdFora) == 1)
                        mensagemDeErro = AppResources.PedFaltamProdutosCxAberta1;
                    else
                        mensagemDeErro = string.Format(AppResources.PedFaltamProdutosCxAberta, S.Instance.Configuracao.OptPed_NumCxAberta - qtdFora);
                    
                    return false;
                }
            }


            return true;

        }

        /// <summary>
        /// Valida se os descontos de grupos de produtos estão corretos.
        /// </summary>
        /// <returns>1 se algum produto possui desconto de grupo que não se aplica mais; 2 se algum produto de um grupo com desconto está sem o desconto; 0 caso as regras sejam atendidas.</returns>
        public int ValidaDescontosGrpProd()
        {
            // The currently applicable rules, recomputed from present quantities. Its values are
            // rule IDs.
            Dictionary<Infrastructure.Tuple<Guid, Guid>, Guid> Grupos = DescontosPorGrupoDeProdutos();
            // Result 1: some sale product still carries a discount rule ID that is not among the
            // applicable ones, for example when the group's quantity is now below that rule's
            // QNTMIN.
            if(PedidoProdutos().Where(g => g.ID_PRODGRPDESC != Guid.Empty && g.ID_PEDPRODOPERACAO == Operacao.Venda).ToList().Select(h => h.ID_PRODGRPDESC).Distinct().ToList().Except(Grupos.Select(j => j.Value).ToList()).Any())
            {
                return 1;
            }

            // Result 2: in a group where some sale product has a discount, another sale product of
            // the same group has none.
            var GrpDescUsados2 = PedidoProdutos().Where(g => g.ID_PRODGRPDESC != Guid.Empty && g.ID_PEDPRODOPERACAO == Operacao.Venda).ToList().Select(h => h.ID_PRODGRUPO).Distinct().ToList();
            if(PedidoProdutos().Where(g => g.ID_PRODGRPDESC == Guid.Empty && g.ID_PEDPRODOPERACAO == Operacao.Venda && GrpDescUsados2.Contains(g.ID_PRODGRUPO)).Any())
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Lista todos os seguintes descontos por grupos de produtos.
        /// </summary>
        /// <returns>Uma lista de descontos por grupos de produtos e seus grupos de produtos de origem.</returns>
        public Dictionary<Infrastructure.Tuple<Guid, Guid>, Guid> DescontosPorGrupoDeProdutos()
        {
            var tabPreco = new Guid();
            var estoqueLoc = new Guid();
            Dictionary<Infrastructure.Tuple<Guid, Guid>, Guid> dict = new Dictionary<Infrastructure.Tuple<Guid, Guid>, Guid>();
            Guid guiPrevProdGrupo = Guid.Empty, guiPrevProdOrigem = Guid.Empty;
            decimal dbNumQtdMinimaAtual = 0.0M;
            // Dates on or before 2000-01-01 mean no limit in the date checks below.
            DateTime dtmDtMin = new DateTime(2000, 1, 1);
            DateTime dtmHoje = DateTime.Today;
            List<PRODGRPDESC> dscfor = new List<PRODGRPDESC>();

            // Location and price table come from the first product and select the rules.
            estoqueLoc = PedidoProdutos().FirstOrDefault().ID_ESTOQUELOC;
            tabPreco = PedidoProdutos().FirstOrDefault().ID_TABPRECO;

            var conn = Database.GetConnection();
            using (conn.Lock())
            {
                // The query and the nested tests below apply the same filters: an empty or
                // matching UF, price table and location.
                dscfor = conn.Table<PRODGRPDESC>().Where(h => (h.ID_UF == Guid.Empty || h.ID_UF == S.Instance.Cliente.ID_UF) && (h.ID_TABPRECO == Guid.Empty || h.ID_TABPRECO == tabPreco) && (h.ID_ESTOQUELOC == Guid.Empty || h.ID_ESTOQUELOC == estoqueLoc)).ToList();
            }
            if (dscfor != null && dscfor.Count > 0)
            {
                foreach (PRODGRPDESC dscfors in dscfor)
                {
                    if (dscfors.ID_ESTOQUELOC == Guid.Empty || dscfors.ID_ESTOQUELOC == estoqueLoc) //se o pedido tem o estoquelocal ou se é nulo
                    {
                        if (dscfors.ID_TABPRECO == Guid.Empty || dscfors.ID_TABPRECO == tabPreco) //se o pedido tem a tabela de preço ou se é nulo
                        {
                            if (dscfors.ID_UF == Guid.Empty || dscfors.ID_UF == S.Instance.Cliente.ID_UF) //se o cliente tem a uf ou se é nulo
                            {
                                // The best-tier minimum resets whenever the (group, origin) pair
                                // differs from the previous row's. Tiers are therefore compared
                                // within each run of adjacent rows for one pair.
                                if (guiPrevProdGrupo != dscfors.ID_PRODGRUPO || guiPrevProdOrigem != dscfors.ID_PRODORIGEM)
                                {
                                    guiPrevProdGrupo = dscfors.ID_PRODGRUPO;
                                    guiPrevProdOrigem = dscfors.ID_PRODORIGEM;
                                    dbNumQtdMinimaAtual = default(decimal);
                                }
                                // A start date after the cutoff and after today skips the rule,
                                // and so does an end date after the cutoff and before today.
                                if (dscfors.DATA_INI.ToLocalTime() > dtmDtMin)
                                {
                                    if (dscfors.DATA_INI.ToLocalTime() > dtmHoje)
                                        continue;
                                }
                                if (dscfors.DATA_FIM.ToLocalTime() > dtmDtMin)
                                {
                                    if (dscfors.DATA_FIM.ToLocalTime() < dtmHoje)
                                        continue;
                                }
                                // A rule qualifies when the sub-order's quantity for the group and
                                // origin reaches its QNTMIN and that minimum is not below the best
                                // so far; it then replaces any earlier entry. Example: with tiers
                                // at 10 and 20, quantity 25 keeps the 20 tier and quantity 15
                                // keeps the 10 tier; equal minimums keep the later row.
                                if (dscfors.QNTMIN <= Pesquisa().QuantidadeDoGrupoEOrigem(guiPrevProdGrupo, guiPrevProdOrigem) && dscfors.QNTMIN >= dbNumQtdMinimaAtual)
                                {
                                    if (dict.ContainsKey(new Infrastructure.Tuple<Guid, Guid>(guiPrevProdGrupo, guiPrevProdOrigem)))
                                    {
                                        dict.Remove(new Infrastructure.Tuple<Guid, Guid>(guiPrevProdGrupo, guiPrevProdOrigem));
                                    }
                                    dict.Add(new Infrastructure.Tuple<Guid, Guid>(guiPrevProdGrupo, guiPrevProdOrigem), dscfors.PRODGRPDESC_ID);
                                    dbNumQtdMinimaAtual = dscfors.QNTMIN;
                                }
                            }
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Limpa o desconto concedido pelas regras de desconto por grupo de Produtos.
        /// </summary>
        /// <returns>Retorna 1 caso foi realizado a limpeza com sucesso</returns>
        public int limpaDescontosGrpProd()
        {
            // Products with a group discount and the operation ID given literally go back to table
            // price. PRECOVEN is recomputed as unit price times quantity, and every discount field
            // and the rule ID are cleared. Nothing is saved here.
            foreach (PedidoProduto prod in PedidoProdutos())
            {
                if (prod.ID_PRODGRPDESC != Guid.Empty && prod.ID_PEDPRODOPERACAO == new Guid("00000001-0000-0000-0000-000000000000"))
                {
                    prod.PRECOUNIT = prod.PRECOTAB;
                    prod.PRECOVEN = prod.PRECOUNIT * prod.QUANTIDADE;
                    prod.DESC1 = 0;
                    prod.DESCABS = 0;
                    prod.DESCGRP = 0;
                    prod.ID_PRODGRPDESC = Guid.Empty;
                }
            }
            // The result is 1 whether or not any product changed.
            return 1;
        }

        /// <summary>
        /// Atribui o desconto por grupo de produtos aos produtos do grupo informado.
        /// </summary>
        /// <param name="uiIDProdGrupo">Grupo de Produtos de Destino.</param>
        /// <param name="IDProdOrigem">Grupo de Produtos de Origem.</param>
        /// <param name="idDesconto">Id do Desconto por grupo de produtos de destino.</param>
        /// <param name="dblDesconto">Desconto a ser aplicado.</param>
        public void atribuiDescontosGrpProd(Guid uiIDProdGrupo, Guid IDProdOrigem, Guid idDesconto, decimal dblDesconto)
        {
            // The discount is a percentage turned into the remaining share. A discount of 10 gives
            // 90, so PRECOTAB 50 becomes 45, and with quantity 4 PRECOVEN becomes 180.
            decimal novoPrecoUnit = 100 - dblDesconto;
            foreach (PedidoProduto prod in PedidoProdutos())
            {
                if (uiIDProdGrupo == prod.ID_PRODGRUPO)
                {
                    if (prod.ID_PEDPRODOPERACAO == Operacao.Venda)
                    {
                        // When IDProdOrigem.ToLong() is 99 or more, the origin test passes for
                        // every product of the group.
                        if (IDProdOrigem == prod.ID_PRODORIGEM || IDProdOrigem.ToLong() >= 99)
                        {
                            prod.PRECOUNIT = (prod.PRECOTAB * novoPrecoUnit) / 100;
                            prod.PRECOVEN = prod.PRECOUNIT * prod.QUANTIDADE;
                            prod.DESC1 = 0;
                            prod.DESCABS = 0;
                            prod.DESCGRP = dblDesconto;
                            // A zero discount leaves the price at table value and clears the rule
                            // ID, so ValidaDescontosGrpProd sees no discount on these products.
                            prod.ID_PRODGRPDESC = dblDesconto == 0.0M ? Guid.Empty : idDesconto;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Busca o desconto de um grupo.
        /// </summary>
        /// <param name="uiIDProdGrupo">Grupo de Produtos de Destino.</param>
        /// <param name="IDProdOrigem">Grupo de Produtos de Origem.</param>
        /// <returns>Desconto do grupo caso encontrado; caso contrário, 0.</returns>
        public decimal buscaValorDescontoProduto(Guid uiIDProdGrupo, Guid IDProdOrigem)
        {
            // Returns the first matching sale product's DESCGRP without inspecting the others;
            // existeProdutoSemDesconto tests whether they agree.
            foreach (PedidoProduto prod in PedidoProdutos())
            {
                if (uiIDProdGrupo == prod.ID_PRODGRUPO)
                {
                    if (prod.ID_PEDPRODOPERACAO == Operacao.Venda)
                    {
                        if (IDProdOrigem == prod.ID_PRODORIGEM || IDProdOrigem.ToLong() >= 99)
                        {
                            return prod.DESCGRP;
                        }

                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Retorna se existe produto no grupo que não pode usar desconto do grupo de produto.
        /// </summary>
        /// <param name="uiIDProdGrupo">Grupo de Produtos de Destino.</param>
        /// <param name="IDProdOrigem">Grupo de Produtos de Origem.</param>
        /// <returns>Caso os produtos do grupo não tenham todos um mesmo desconto, retorna true; caso contrário, false.</returns>
        public bool existeProdutoSemDesconto(Guid uiIDProdGrupo, Guid IDProdOrigem)
        {
            // Also returns true when no sale product matches, since the distinct count is then 0.
            if (PedidoProdutos().Where(h => h.ID_PRODGRUPO == uiIDProdGrupo
                                            && h.ID_PEDPRODOPERACAO == Operacao.Venda
                                            && (h.ID_PRODORIGEM == IDProdOrigem || IDProdOrigem.ToLong() >= 99)
                                            ).ToList().Select(g => g.DESCGRP).Distinct().Count() != 1)
            {
                return true;
            }
            return false;
        }
	}
}
