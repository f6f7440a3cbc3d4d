/*
 * Drives the order's price-list screen: a searchable product list where a tapped row is loaded
 * into the sale fields (quantity, discounts, unit price, operation) and an add action turns those
 * fields into an order line. Loading goes through c(Guid), which sets Produto and then works out
 * the quantity step (S), the discounted price (r, s), the operations the product may use (U, u)
 * and the line and order totals (T, R). Adding goes through z(), which asks validaProduto for a
 * return code, answers each refusal with a message, runs itself again at a later step after a yes,
 * and on success calls AdicionaProduto and resets the per-line fields. Filters live in
 * Produtos.Filtro and are changed by Load, SetKitPromo, AbrirFiltro and LimparFiltros. The flag
 * string Pc decides which values R() and z() compute, and each tap handler does its work only when
 * AcquireTapLock succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Resources;
using commerce.Util;
using commerce.ViewModels;
using commerce.ViewModels.Produtos;
using Nextdata.Extensions;
using SQLite;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Common;
using A;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using Nextdata.Extensions.Linq;
using System.Threading.Tasks;
using commerce;
using commerce.Controls;
using commerce.Models;
using commerce.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.TextToSpeech;
using System.Net.Http;
using a;
using System.Net.Http.Headers;
using commerce.ViewModels.Services;
using System.Linq.Expressions;
using SQLiteConnectionWithLock = commerce.Infrastructure.SQLite.SQLiteConnectionWithLock;
using SQLiteAsyncConnection = commerce.Infrastructure.SQLite.SQLiteAsyncConnection;

namespace a {
    internal partial class PedidoListaPrecosViewModel: commerce.ViewModels.Base {
        /// <summary>
        /// Handles a tap on a list row: the item's runtime type decides where the product id comes
        /// from, and every branch ends in c(Guid). ProdutoGrade and string carry the id as text and
        /// are parsed with new Guid, which throws on text that is not a Guid. ESTOQUELOC reloads
        /// the product already shown instead of reading an id from the item. A null item, or a type
        /// not listed, loads nothing, but the lock is still released.
        /// </summary>
        private void B(object item) {
            if (AcquireTapLock()) {
                if (item != null)
                    switch (item) {
                        case ProdutoLst produtoLst: {
                            // In two-window mode the quantity is zeroed first. For a product
                            // without an open grade, S() inside c() then puts the step back as the
                            // starting quantity.
                            if (Pf)
                                QUANTIDADE = 0;
                            c(produtoLst.PRODUTO_ID);
                            break;
                        }
                        case ProdutoGrade produtoGrade:
                            c(new Guid(produtoGrade.PRODUTO_ID));
                            break;
                        case commerce.ViewModels.Produtos.ProdutoCor produtoCor:
                            c(produtoCor.PRODUTO_ID);
                            break;
                        case string produtoId:
                            c(new Guid(produtoId));
                            break;
                        case ESTOQUELOC _:
                            c(Produto.PRODUTO_ID);
                            break;
                    }

                ReleaseTapLock();
            }
        }
        public ICommand ProdutoDetalhesCommand {
            get {
                return PN;
            }
            private set {
                PN = value;
            }
        }
        /// <summary>
        /// Refreshes the flex balance and the commission text from the order totals, each behind
        /// its own flag in Pc. With Pc[1] = '1', LFLEX becomes the sum of Total_Flex over the
        /// negotiation of every subpedido returned by A.S.Instance.H(). The commission needs both
        /// Pc[7] and Pc[3]. Otherwise the method returns before TextPC is notified, and pA keeps
        /// its previous text.
        /// </summary>
        private void R() {
            if (Pc[1] == '1') {
                LFLEX = global::A.S.Instance.H().Sum((PedidoSubpedido subpedido) => subpedido.Negociacao().Total_Flex);
            }

            if (!(Pc[7] == '1' && Pc[3] == '1')) return;

            // A subtotal above zero guards the division. For example, Total_Comissao 12.50 on a
            // Subtotal of 250 gives the formatted amount, three spaces, then 0.05 formatted as P2,
            // that is 5.00% in the current culture. A zero or negative subtotal shows the fixed
            // text 0.00% alone.
            if (global::A.S.Instance.Totais.Subtotal > 0) {
                var comissao = global::A.S.Instance.Totais.Total_Comissao.ToString(TerminalParams.Instance.GetAppNumericFormat());
                comissao += !string.IsNullOrEmpty(comissao)
                                ? "   "
                                : "";
                comissao += (global::A.S.Instance.Totais.Total_Comissao / global::A.S.Instance.Totais.Subtotal).ToString("P2");
                pA = comissao;
            } else
                pA = "0.00%";
            A(nameof(TextPC));
        }
        /// <summary>
        /// Loads a product into the sale fields, and the order of steps matters. Produto must be
        /// set before Pg, U(), S() and r() read it. OPERACAO is corrected before r() prices the
        /// product: if the current operation is not allowed, it falls back to the first allowed
        /// one, or to Venda when none is. PG, when set before the call, skips the totals refresh
        /// (T, R, u) and the two-window detail page for this one load, and is then cleared.
        /// </summary>
        private void c(Guid produtoId) {
            CamposAddFocused = false;
            Produto = new Produto(produtoId);
            A(nameof(Produto));
            // Pg is true when the product has a grade (ID_PRODGRADE set) that is not closed.
            // A(bool) then hides the quantity field and shows the grade command instead, and S()
            // leaves the quantity untouched.
            Pg = Produto.ID_PRODGRADE != Guid.Empty && !Produto.GradeFechada;
            A(Pg);
            if (!U().Contains(OPERACAO))
                OPERACAO = U().Count > 0 ? U()[0] : Operacao.Venda;
            S();
            r();
            
            if (!PG) {
                T();
                R();
                u();
                if (Pf) PaginaPrecosDetalhes(false);
            }
            PG = false;
        }

        /// <summary>
        /// The two visibilities are always opposite, so exactly one of the quantity field and the
        /// grade-quantity command is shown.
        /// </summary>
        private void A(bool visivel) {
            VISIBLEQNT = !visivel;
            VISIBLEQNTCOMMAND = visivel;
        }
        /// <summary>
        /// Prepares the price for the product just loaded. When discounts are not kept between
        /// products (H), DESCONTO and DESC2 to DESC10 are zeroed before LoadEstatisticas runs with
        /// the current quantity and kit id. Py then takes the table price after DESCONTO, computed
        /// by s(), and TextPrecoUnit is notified.
        /// </summary>
        private void r() {
            if (H())
                DESCONTO = DESC10 = DESC9 = DESC8 = DESC7 = DESC6 = DESC5 = DESC4 = DESC3 = DESC2 = 0;
            Produto.LoadEstatisticas(QUANTIDADE, ID_KITPROMO);
            Py = s();
            A(nameof(TextPrecoUnit));
        }
        /// <summary>
        /// Sets the quantity step and a starting quantity, only for products without an open grade.
        /// With PED_QNTSALTAR, a closed-package product steps by its package size, which also
        /// becomes the default; other products step by PED_QNTSALTARQTDE. Without that setting, the
        /// step keeps its previous value. A quantity that is zero or not a multiple of the step is
        /// replaced by the step: step 6 with quantity 10 (10 % 6 = 4) becomes 6, while 12 stays. A
        /// zero step with a non-zero quantity throws, because decimal % 0 does.
        /// </summary>
        private void S() {
            if (!Pg) {
                // Zeroing here means the check below always resets the quantity to the step.
                if (TerminalParams.Instance.getBoolean(TerminalParams.PED_PROD_ESTOQUEZERAR, false)) QUANTIDADE = 0;
                if (TerminalParams.Instance.getBoolean(TerminalParams.PED_QNTSALTAR, false)) {
                    if (Produto.EMBFECHADA) {
                        STEPMULTQUANTIDADE = Produto.EMBALAGEM;
                        QUANTIDADEDEFAULT = STEPMULTQUANTIDADE;
                    } else {
                        STEPMULTQUANTIDADE = TerminalParams.Instance.getDecimal(TerminalParams.PED_QNTSALTARQTDE);
                    }
                }

                if (QUANTIDADE == 0 || QUANTIDADE % STEPMULTQUANTIDADE != 0) {
                    QUANTIDADE = STEPMULTQUANTIDADE;
                    QUANTIDADEDEFAULT = STEPMULTQUANTIDADE;
                }
            }
        }
        /// <summary>
        /// Returns the table price after the percentage DESCONTO, rounded up to the next cent
        /// whenever anything is left past two decimals. Example: a table price of 12.35 with 7%
        /// gives 0.93 × 12.35 = 11.4855; the floor to cents is 11.48, which is lower, so the result
        /// is 11.49. A table price of 10.00 with 15% gives exactly 8.50, which stays. With no
        /// product loaded, the result is 0.
        /// </summary>
        private decimal s() {
            var price = Produto?.PrecoTab ?? 0;
            if (DESCONTO != 0) {
                var desconto = 1 - DESCONTO / 100;
                price = (desconto * Produto?.PrecoTab) ?? 0M;
                if (price > Math.Floor(price * 100) / 100) price = Math.Floor(price * 100) / 100 + 0.01M;
            }
            return price;
        }
        /// <summary>
        /// Computes the line totals as quantity × unit price, with and without PRECOUNITST, each
        /// passed through TruncateDigits(2). Every derived text is then notified, because those
        /// getters compute from these fields on each read.
        /// </summary>
        private void T() {
            PRECOVEN = (QUANTIDADE * PRECOUNIT).TruncateDigits(2);
            PRECOVENST = (QUANTIDADE * PRECOUNITST).TruncateDigits(2);
            A(nameof(Subtotal));
            A(nameof(TextPrecoUnit));
            A(nameof(TextSubtotal));
            A(nameof(TextTotal));
            A(nameof(TextBonus));
            A(nameof(TextPrecoUnit));
            A(nameof(TextTabela));
            A(nameof(TextEstoque));
        }
        /// <summary>
        /// Assigns through the OPERACAO setter, so a real change also refreshes the operation
        /// button.
        /// </summary>
        private void D(Guid operacao) {
            OPERACAO = operacao;
        }
        public ICommand TapImageLittleCommand {
            get {
                return Pn;
            }
            set {
                Pn = value;
            }
        }
        /// <summary>
        /// Swaps the large product image for the one tapped. It accepts an ImageSource, a
        /// ProdutoFoto (its ProdutoImagem is used) or a file name. A name ending in _small loses
        /// those six characters so the full-size file is loaded; for example, foto_small becomes
        /// foto. With no product loaded, or with any other input, nothing changes.
        /// </summary>
        private void C(object imagem) {
            if (Produto != null)
                switch (imagem) {
                    case ImageSource imageSource:
                        Produto.ProdutoImagem = imageSource;
                        A(nameof(Produto));
                        break;
                    case commerce.ViewModels.Produtos.ProdutoFoto foto:
                        Produto.ProdutoImagem = foto.ProdutoImagem;
                        A(nameof(Produto));
                        break;
                    default:
                        if (imagem is string arquivo && !string.IsNullOrEmpty(arquivo)) {
                            if (arquivo.EndsWith("_small")) arquivo = arquivo.Substring(0, arquivo.Length - 6);
                            Produto.ProdutoImagem = ImageSource.FromFile(arquivo);
                            A(nameof(Produto));
                        }

                        break;
                }
        }
        public ICommand TapImagemCommand {
            get {
                return PO;
            }
            private set {
                PO = value;
            }
        }
        /// <summary>
        /// Opens the photo page for the product id given. The argument must be a boxed Guid,
        /// because the cast throws for any other type, and Guid.Empty opens nothing. The lock is
        /// released right after PushAsync is started.
        /// </summary>
        private void c(object produtoId) {
            if (AcquireTapLock()) {
                if (produtoId != null) {
                    if ((Guid) produtoId != Guid.Empty)
                        base.a()
                            .PushAsync(PageName.Produto_FotoDetailPage, (Guid) produtoId, true);
                }

                ReleaseTapLock();
            }
        }
        /// <summary>
        /// Starts from Pc[4] in the constructor. EstoqueLocalIsVisible is derived from it, so it is
        /// re-notified only when SetProperty reports a change.
        /// </summary>
        public bool EstoqueIsVisible {
            get {
                return Po;
            }
            set {
                if (SetProperty(ref Po, value, nameof(EstoqueIsVisible)))
                    A(nameof(EstoqueLocalIsVisible));
            }
        }
        /// <summary>
        /// Computed on each read: true only when the stock is visible and the order option
        /// OptPedido_SepararPorLocalDeEstoque is on.
        /// </summary>
        public bool EstoqueLocalIsVisible {
            get {
                var visivel = false;
                if (Po) {
                    visivel = true;
                    if (!global::A.S.Instance.C().OptPedido_SepararPorLocalDeEstoque)
                        visivel = false;
                }

                return visivel;
            }
        }
        public bool PSugeridoIsVisible {
            get {
                return PP;
            }
            private set {
                PP = value;
            }
        }

        /// <summary>
        /// A change of operation runs u() to recompute the operation button's visibility, then
        /// notifies the description and the visibility. Setting the same value again, for which
        /// SetProperty reports no change, skips all of this.
        /// </summary>
        public Guid OPERACAO {
            get {
                return PQ;
            }
            set {
                if (SetProperty(ref PQ, value, nameof(OPERACAO_DESC))) {
                    u();
                    A(nameof(OPERACAO_DESC));
                    A(nameof(OPERACAOIsVisible));
                }
            }
        }
        public bool OPERACAOIsVisible {
            get {
                return Pp;
            }
            set {
                Pp = value;
            }
        }
        /// <summary>
        /// Shown only on phones in one-window mode. In two-window mode, c() and z() call
        /// PaginaPrecosDetalhes themselves.
        /// </summary>
        public bool DETALHESToolbarIsVisible => Device.Idiom == TargetIdiom.Phone && !Pf;

        public string OPERACAO_DESC {
            get {
                return Operacao.GetOperacaoDesc(OPERACAO);
            }
        }
        /// <summary>
        /// Lists the operations the loaded product may be ordered with, in the fixed order Venda,
        /// Troca, Bonificacao, Comodato, Brinde, without repeats; the list is empty when no product
        /// is loaded. In a kit, tipo 0 or 2 collects the operations of the BENEFICIO rows matching
        /// the product by item, group, subgroup or special group, while tipo 1 allows only Venda.
        /// Outside a kit, each operation the product does not block is listed. Every operation
        /// other than Venda also needs its order option. The list is rebuilt, queries included, on
        /// each call.
        /// </summary>
        List<Guid> U() {
            var operacoes = new List<Guid>();
            if (Produto == null) return operacoes;
            var operacoesKit = new List<Guid>();
            if (ID_KITPROMO != Guid.Empty) {
                var conexao = commerce.Util.Database.GetConnection(false);
                if (ID_KITPROMO_tipo == 0 || ID_KITPROMO_tipo == 2) {
                    // The four table reads are made inside one Lock scope on the connection, which
                    // ends with the using block.
                    using (conexao.Lock(TerminalParams.COMERC_PED_KITPROMO_OLD)) {
                        var itens = conexao.Table<KITPROMITM>();
                        var operacoesItens = itens
                            .Where(item
                                   => item.ID_KITPROM == ID_KITPROMO && item.ID_PRODUTO == Produto.PRODUTO_ID && item.BENEFICIO)
                            .Select(item => item.ID_PEDPRODOPERACAO).ToList();

                        var grupos = conexao.Table<KITPROMITMGRP>();
                        var operacoesGrupos = grupos
                            .Where(grupo
                                   => grupo.ID_KITPROM == ID_KITPROMO && grupo.ID_PRODGRUPO == Produto.ID_PRODGRUPO &&
                                      grupo.BENEFICIO).Select(grupo => grupo.ID_PEDPRODOPERACAO).ToList();

                        var subgrupos = conexao.Table<KITPROMITMSGRP>();
                        var operacoesSubgrupos = subgrupos
                            .Where(subgrupo
                                   => subgrupo.ID_KITPROM == ID_KITPROMO &&
                                      subgrupo.ID_PRODSUBGRUPO == Produto.ID_PRODSUBGRP && subgrupo.BENEFICIO)
                            .Select(subgrupo => subgrupo.ID_PEDPRODOPERACAO).ToList();

                        var gruposEspeciais = conexao.Table<KITPROMITMGRPESP>();
                        var operacoesGruposEspeciais = gruposEspeciais
                            .Where(grupoEspecial
                                   => grupoEspecial.ID_KITPROM == ID_KITPROMO && grupoEspecial.ID_PRODGRUPOESP == Produto.ID_PRODGRPESP &&
                                      grupoEspecial.BENEFICIO).Select(grupoEspecial => grupoEspecial.ID_PEDPRODOPERACAO).ToList();

                        // Union already drops repeats, and the result feeds only the Contains
                        // checks below, so its order does not matter.
                        operacoesKit.AddRange(operacoesItens.Union(operacoesGrupos).Union(operacoesSubgrupos).Union(operacoesGruposEspeciais).Distinct());
                    }
                } else
                    operacoesKit.Add(Operacao.Venda);

                // A matching row with an empty operation id counts as a sale. For example, rows
                // giving {Empty, Troca} with exchanges allowed yield [Venda, Troca]; with
                // exchanges off, they yield [Venda].
                if (operacoesKit.Contains(Operacao.Venda) || operacoesKit.Contains(Guid.Empty)) operacoes.Add(Operacao.Venda);
                if (UsarTroca() && operacoesKit.Contains(Operacao.Troca)) operacoes.Add(Operacao.Troca);
                if (UsarBonif() && operacoesKit.Contains(Operacao.Bonificacao)) operacoes.Add(Operacao.Bonificacao);
                if (b() && operacoesKit.Contains(Operacao.Comodato)) operacoes.Add(Operacao.Comodato);
                // d() returns C(), so the kit path and the plain path check the same brinde
                // option.
                if (d() && operacoesKit.Contains(Operacao.Brinde)) operacoes.Add(Operacao.Brinde);
            } else {
                // A fixed operation for the order short-circuits the rest: the list then holds
                // only that operation, and no order option is checked for it. If the product
                // blocks it, the per-operation checks below apply instead.
                if (global::A.S.Instance.PedProdOperacaoID != Guid.Empty &&
                    !Produto.OperacaoBloqueada(global::A.S.Instance.PedProdOperacaoID)) {
                    operacoes.Add(global::A.S.Instance.PedProdOperacaoID);
                    return operacoes;
                }

                if (!Produto.BloqueadoVenda) operacoes.Add(Operacao.Venda);
                if (UsarTroca() && !Produto.BloqueadoTroca) operacoes.Add(Operacao.Troca);
                if (UsarBonif() && !Produto.BloqueadoBonificacao) operacoes.Add(Operacao.Bonificacao);
                if (b() && !Produto.BloqueadoComodato) operacoes.Add(Operacao.Comodato);
                if (C() && !Produto.BloqueadoBrinde) operacoes.Add(Operacao.Brinde);
            }

            return operacoes.Distinct().ToList();
        }
        /// <summary>
        /// The operation button is visible with two or more allowed operations. With fewer, or with
        /// no product, it is visible unless PED_PROD_OPCAO_BENEF_ESCONDER is set. So, with that
        /// setting off, a product limited to Venda still shows the button, and V() then ignores the
        /// tap.
        /// </summary>
        private void u() {
            if (Produto != null && U().Count >= 2)
                Pp = true;
            else
                Pp = !TerminalParams.Instance.getBoolean(TerminalParams.PED_PROD_OPCAO_BENEF_ESCONDER, false);
            A(nameof(OPERACAOIsVisible));
        }
        public ICommand GradeQuantCommand {
            get {
                return Pq;
            }
            set {
                Pq = value;
            }
        }
        public ICommand OPERACAOCommand {
            get {
                return PR;
            }
            set {
                PR = value;
            }
        }
        /// <summary>
        /// Opens an action sheet with one entry per allowed operation, in U()'s order, plus
        /// Cancelar. With one operation or none, the tap is dropped after releasing the lock. Each
        /// entry calls its Selecionar handler. The lock is released right after ActionSheet is
        /// called, not when a choice is made. The base member is written as base.b() because b() in
        /// this class is the comodato option check.
        /// </summary>
        private void V() {
            if (AcquireTapLock()) {
                if (U().Count <= 1) {
                    ReleaseTapLock();
                    return;
                }

                var config = new ActionSheetConfig { Title = AppResources.SelecioneAcao, UseBottomSheet = false};

                if (U().Contains(Operacao.Venda)) {
                    config.Add(AppResources.Venda, SelecionarVenda, null);
                }

                if (U().Contains(Operacao.Troca)) {
                    config.Add(AppResources.Troca, SelecionarTroca, null);
                }

                if (U().Contains(Operacao.Bonificacao)) {
                    config.Add(AppResources.Bonificacao, SelecionarBonificacao, null);
                }

                if (U().Contains(Operacao.Comodato)) {
                    config.Add(AppResources.Comodato, SelecionarComodato, null);
                }

                if (U().Contains(Operacao.Brinde)) {
                    config.Add(AppResources.Brinde, SelecionarBrinde, null);
                }

                config.SetCancel(AppResources.Cancelar);
                base.b().ActionSheet(config);
                ReleaseTapLock();
            }
        }
        public ICommand TabPrecoUnitCommand {
            get {
                return Pr;
            }
            set {
                Pr = value;
            }
        }
    }
}

namespace a
{
    internal partial class PedidoListaPrecosViewModel : commerce.ViewModels.Base
    {
        /// <summary>
        /// Opens the filter page filled from the current filter, then applies what it returns. Ids
        /// fixed by how the list was opened (location, rep, group, subgroup, special group,
        /// favourite) are offered as that single row with the picker disabled, so the page cannot
        /// widen them. The stock location is pinned only when locations are not chosen per item. A
        /// null result leaves the filter as it was; otherwise the new Dictionary is applied, the
        /// form is cleared and the filter summary is recomputed.
        /// </summary>
        private async void AbrirFiltro()
        {
            if (AcquireTapLock())
            {
                global::A.ProdutosViewModel.ProdutoFiltro produtos = Produtos.Filtro;
                // The arguments are positional and follow the ProdutosFiltro constructor; Pb, the
                // history flag kept by Load, is passed in the tenth place.
                commerce.ViewModels.Produtos.ProdutosFiltro filtro = new commerce.ViewModels.Produtos.ProdutosFiltro(produtos.Estoque, produtos.Repres, produtos.Grupo, produtos.Subgrupo, produtos.GrupoEspecial, produtos.Kit, produtos.Genero, produtos.Linha, produtos.AgruparPorCodigoAlt, Pb, produtos.Favorito, produtos.PerfilCliente, produtos.CaixaAberta, produtos.Operacao, produtos.Marca, produtos.Preco, produtos.PrecoIntervalo, produtos.Colecao);
                SQLiteAsyncConnection db = commerce.Util.Database.GetAsyncConnection(false);
                if (ID_ESTOQUELOC != Guid.Empty && global::A.S.Instance.C().OptEstoque_UsarLocaisEstoquePorItem == false)
                {
                    filtro.ESTOQUELOCSItemsSource = await db.Table<ESTOQUELOC>().Where(w => w.ESTOQUELOC_ID == ID_ESTOQUELOC).ToListAsync();
                    filtro.ESTOQUELOCIsEnable = false;
                }
                if (PA != Guid.Empty)
                {
                    filtro.REPRESItemsSource = await db.Table<REPRES>().Where(w => w.REPRES_ID == PA).ToListAsync();
                    filtro.REPRESIsEnable = false;
                }
                if (Pa != Guid.Empty)
                {
                    filtro.GRUPOSItemsSource = await db.Table<PRODGRUPO>().Where(w => w.PRODGRUPO_ID == Pa).ToListAsync();
                    filtro.GRUPOIsEnable = false;
                }
                if (PB != Guid.Empty)
                {
                    filtro.SUBGRUPOSItemsSource = await db.Table<PRODSUBGRUPO>().Where(w => w.PRODSUBGRUPO_ID == PB).ToListAsync();
                    filtro.SUBGRUPOIsEnable = false;
                }
                if (ID_PRODGRUPOESP != Guid.Empty)
                {
                    filtro.GRUPOESPItemsSource = await db.Table<PRODGRPESP>().Where(w => w.PRODGRPESP_ID == ID_PRODGRUPOESP).ToListAsync();
                    filtro.GRUPOESPIsEnable = false;
                }
                if (ID_FAVORITO != Guid.Empty)
                {
                    filtro.FAVORITOItemsSource = await db.Table<FAVORITO>().Where(w => w.FAVORITO_ID == ID_FAVORITO).ToListAsync();
                    filtro.FAVORITOIsEnable = false;
                }
                await base.a().PushModalAsync(PageName.ProdutosFiltroPage, filtro, true);
                // Resumes only when the task from filtro.Result() completes after the modal was
                // pushed. A null value is taken as no change.
                var Result = await filtro.Result();
                if (Result != null)
                {
                    Produtos.Filtro.Dictionary = Result;
                    // With per-item locations, the location picked in the filter is passed to
                    // A.S.Instance.D().A(Guid), and ID_ESTOQUELOC reads through
                    // A.S.Instance.D().A().
                    if (Produtos.Filtro.Estoque != Guid.Empty && global::A.S.Instance.C().OptEstoque_UsarLocaisEstoquePorItem == true)
                    {
                        global::A.S.Instance.D().A(Produtos.Filtro.Estoque);
                    }
                    ClearForm();
                    // Uses the same pair as Filter and LimparFiltros: Invalidate first, then the
                    // notification, so the next read of FiltrosEmUso goes back to
                    // DescricaoFiltros.
                    Property.Invalidate(nameof(FiltrosEmUso));
                    A(nameof(FiltrosEmUso));
                }
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Tells whether any banner linked to a kit can be shown. With an order open, the query
        /// text from aka.bje.aIG() is run for the client, and its first column becomes a set of
        /// brand ids to leave out. A banner counts if it has a kit and has no brand, or no order is
        /// open, or its brand is outside that set. Only Any() is read, so the ORDEM sort does not
        /// change the answer.
        /// </summary>
        private static async Task<bool> ExistemBanners()
        {
            SQLiteAsyncConnection db = commerce.Util.Database.GetAsyncConnection(false);
            HashSet<Guid> marcasbloqueadas = new HashSet<Guid>();
            if (global::A.S.Instance.Aberto)
            {
                List<commerce.Infrastructure.Tuple<Guid>> cells = await db.QueryAsync<commerce.Infrastructure.Tuple<Guid>>(aka.bje.aIG(), global::A.S.Instance.Cliente.CLIENTE_ID);
                marcasbloqueadas = cells.Select(cell => cell.Item1).ToList().ToHashSet<Guid>();
            }
            List<BANNER> moreitems = await db.Table<BANNER>().Where(moreitems_1 => moreitems_1.ID_KIT != Guid.Empty &&
                  (moreitems_1.ID_MARCA == Guid.Empty ||
                  global::A.S.Instance.Aberto == false ||
                  !marcasbloqueadas.Contains(moreitems_1.ID_MARCA))).OrderBy(moreitems_2 => moreitems_2.ORDEM).ToListAsync();
            return (moreitems.Any());
        }
    }
}

namespace a
{
    internal partial class PedidoListaPrecosViewModel : commerce.ViewModels.Base
    {
        /// <summary>
        /// Validates the loaded product against the order and adds it as a line; without a loaded
        /// product, nothing happens. pF is the validation step passed to validaProduto. Each yes to
        /// a confirmation sets pF to a named later step and calls z() again, so the next round runs
        /// with that step. A refusal returns with the fields left as typed. Success adds the line,
        /// colours its row, resets pF to INICIO and clears the per-line inputs.
        /// </summary>
        public async void z()
        {
            if (Produto != null)
            {
                Guid gIDASSINATURA = Guid.Empty;

                // Flex control comes from the kit. When the kit leaves it off, the kit's row for
                // this product can still turn it on. Without a kit, PC keeps its previous value.
                if (KITPROM != null)
                {
                    PC = KITPROM.CONTROLAFLEX;
                    if (!PC)
                    {
                        var kitprit = await commerce.Util.Database.GetAsyncConnection(false).FindAsync<KITPROMITM>(x => x.ID_KITPROM == KITPROM.KITPROM_ID && x.ID_PRODUTO == Produto.PRODUTO_ID);
                        if (kitprit != null) PC = kitprit.CONTROLAFLEX;
                    }
                }

                string Mensagem = string.Empty;
                int ret = 0;
                object Flex = 0;
                object FlexT = 0;

                // Only the first result is read: Retorno is the code, and ParamRet1 and ParamRet2
                // carry the values some messages show, such as a limit, a stock figure, or a rep
                // or group id.
                var gResValidaProd = global::A.S.Instance.g().validaProduto(Produto, (int)pF, QUANTIDADE, PRECOUNIT, PRECOVEN, Guid.Empty, PRECOUNIT - Produto.PrecoTab, DESC1, DESC2, DESC3, DESC4, DESC5, DESC6, DESC7, DESC8, DESC9, DESC10, OPERACAO, 0, 0, string.Empty, 0, string.Empty, PRECOUNITST, PRECOVENST, KITPROM, Guid.Empty);

                ret = (int)gResValidaProd.FirstOrDefault().Retorno;
                Flex = gResValidaProd.FirstOrDefault().ParamRet1;
                FlexT = gResValidaProd.FirstOrDefault().ParamRet2;

                // VALORNETOQTD gets a second try. If A.S.Instance.d().A returns a non-empty id for
                // the product's group, validation reruns with that id as the last argument, and
                // its result replaces the first.
                if (ret == (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETOQTD)
                {
                    gIDASSINATURA = global::A.S.Instance.d().A(Produto.ID_PRODGRUPO);
                    if (gIDASSINATURA != Guid.Empty)
                    {
                        gResValidaProd = global::A.S.Instance.g().validaProduto(Produto, (int)pF, QUANTIDADE, PRECOUNIT, PRECOVEN, Guid.Empty, PRECOUNIT - Produto.PrecoTab, DESC1, DESC2, DESC3, DESC4, DESC5, DESC6, DESC7, DESC8, DESC9, DESC10, OPERACAO, 0, 0, string.Empty, 0, string.Empty, PRECOUNITST, PRECOVENST, KITPROM, gIDASSINATURA);

                        ret = (int)gResValidaProd.FirstOrDefault().Retorno;
                        Flex = gResValidaProd.FirstOrDefault().ParamRet1;
                        FlexT = gResValidaProd.FirstOrDefault().ParamRet2;
                    }
                }

                // Every case returns before the add step. Success falls through to the add; a code
                // the switch does not name is refused first with the validator's own message.
                if (ret != (int)RetornoValidaProduto.ERR_OK && !Enum.IsDefined(typeof(commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno), ret))
                {
                    await B().DisplayAlert(AppResources.Atencao, PedidoErros.getMensagemErro((RetornoValidaProduto)ret), AppResources.Ok);
                    return;
                }

                // Flex must hold a boxed decimal for the limit, minimum-value and net-value codes,
                // because the unboxing casts below throw on any other type. For NRLOTEOBG and
                // NRNOTAOBG it must hold a boxed Guid.
                switch (ret)
                {
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ERROR:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS0, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.EXCECAO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS1, AppResources.Ok);
                        return;
                    // On yes, the next round runs from INCLUSAODEITENSCOMQUANTIDADEZERO; on no,
                    // nothing is added.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.EXISTENTE:
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS16, AppResources.sim, AppResources.nao))
                        {
                            pF = commerce.Models.Pedidos.PassoValidaProduto.INCLUSAODEITENSCOMQUANTIDADEZERO;
                            z();
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.QTDZERO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS2, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.TABELAZERO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS3, AppResources.Ok);
                        return;
                    // The stock figure is shown in the message unless the product hides it. With
                    // PED_PROD_ESTOQUEZERAR, PW, Pw and every grade quantity are then cleared, and
                    // PRECOUNIT and DESCONTO are re-notified so the bound fields refresh.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVEL:
                        if (F())
                        {
                            await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS39, global::A.S.Instance.D().leEstoqueStr(Produto.PRODUTO_ID), Produto.UNIDADEMEDIDA), AppResources.Ok);
                        }
                        else
                        {
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS4, AppResources.Ok);
                        }

                        if (O())
                        {
                            PW = decimal.Zero;
                            Pw = decimal.Zero;
                            Array.Clear(Z(), 0, Z().Length);
                            A(nameof(PRECOUNIT));
                            A(nameof(DESCONTO));
                        }
                        return;
                    // In both wordings a yes reruns from CONFEREESTOQUE. The two branches differ
                    // only in whether the question shows the stock.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PRENCONFESTOQUE:
                        if (F())
                        {
                            if (await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS40, global::A.S.Instance.D().leEstoqueStr(Produto.PRODUTO_ID), Produto.UNIDADEMEDIDA), AppResources.sim, AppResources.nao))
                            {
                                pF = commerce.Models.Pedidos.PassoValidaProduto.CONFEREESTOQUE;
                                z();
                            }
                        }
                        else
                            if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS5, AppResources.sim, AppResources.nao))
                            {
                                pF = commerce.Models.Pedidos.PassoValidaProduto.CONFEREESTOQUE;
                                z();
                            }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELEMB:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS6, commerce.Util.Util.EstoqueToString(Produto.EMBALAGEM), Produto.UNIDADEMEDIDA), AppResources.Ok);
                        return;
                    // On yes, the next round runs from VALORFINALZERO.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PRENCONF:
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS7, AppResources.sim, AppResources.nao))
                        {
                            pF = commerce.Models.Pedidos.PassoValidaProduto.VALORFINALZERO;
                            z();
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ACIMALIMITEDESC:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS8, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PERCENTUAL:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS9, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.COEFICIENTE:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS10, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELLIMITE:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS32, commerce.Util.Util.EstoqueToString((decimal)Flex)), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELEMBLIMITE:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS33, ((decimal)Flex).ToString(Conexoes.getCulture())), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELLIMITE2:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS11, commerce.Util.Util.EstoqueToString((decimal)Flex)), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ESTOQUEINDISPONIVELEMBLIMITE2:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS12, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPFLEXOBRIG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS43, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPREPOBRIG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS44, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.NOVOFLEX:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS13, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ABAIXOMINIMO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS14, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.ACIMAMAXIMO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS15, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.MULTIPLO:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS34, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORMINIMO:
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.RES_STLPEDIDOS35, ((decimal)Flex).ToString(Conexoes.getCulture())), AppResources.Ok);
                        return;
                    // With PED_MOSTRAR_LIMITES, the message shows the minimum taken from Flex,
                    // formatted in the current culture; otherwise a fixed text is shown.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETO:
                        if (E())
                        {
                            string msgValMinNet = AppResources.RES_STLPEDIDOS17;
                            string msgValorMinimoComImpostos = string.Format(msgValMinNet, ((decimal)Flex).ToString(Conexoes.getCulture()));
                            await B().DisplayAlert(AppResources.Atencao, msgValorMinimoComImpostos, AppResources.Ok);
                        }
                        else
                        {
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS18
                                , AppResources.Ok);
                        }
                        return;
                    // With limits shown, RES_STLPEDIDOS19 is used when both values are above zero
                    // and RES_STLPEDIDOS20 when only Flex is. Otherwise, including when both are
                    // zero, RES_STLPEDIDOS21 is used with FlexT.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETOQTD:
                        if (E())
                        {
                            if ((decimal)Flex > 0 && (decimal)FlexT > 0)
                            {
                                Mensagem = string.Format(AppResources.RES_STLPEDIDOS19, ((decimal)Flex).ToString(Conexoes.getCulture()), ((decimal)Flex).ToString(Conexoes.getCulture()), ((decimal)Flex).ToString(Conexoes.getCulture()));
                            }
                            else if ((decimal)Flex > 0)
                            {
                                Mensagem = string.Format(AppResources.RES_STLPEDIDOS20, ((decimal)Flex).ToString(Conexoes.getCulture()));
                            }
                            else
                            {
                                Mensagem = string.Format(AppResources.RES_STLPEDIDOS21, ((decimal)FlexT).ToString(Conexoes.getCulture()));
                            }
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        }
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS22
                                , AppResources.Ok);
                        return;
                    // On yes, the existing line for this product and operation is removed first.
                    // It is keyed also by the kit id (empty outside a kit) and the current
                    // location from A.S.Instance.D().A(). The next round then starts at
                    // TESTAINCLUSAO.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.VALORNETOQTDZERO:
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS24, AppResources.sim, AppResources.nao))
                        {
                            Guid _IDASSINATURA = Guid.Empty;
                            if (ID_KITPROMO != Guid.Empty)
                                _IDASSINATURA = ID_KITPROMO;

                            global::A.S.Instance.g().Remove(Produto.PRODUTO_ID, OPERACAO, _IDASSINATURA, global::A.S.Instance.D().A());
                            pF = commerce.Models.Pedidos.PassoValidaProduto.TESTAINCLUSAO;
                            z();
                        }
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.SUBSTITUIDUPLICA:
                        // Substituir removes the existing line first; both answers then validate
                        // again past the inclusion test, so Duplicar adds a second line.
                        if (await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS23, AppResources.Substituir, AppResources.Duplicar))
                        {
                            Guid _IDASSINATURA = Guid.Empty;
                            if (ID_KITPROMO != Guid.Empty)
                                _IDASSINATURA = ID_KITPROMO;

                            global::A.S.Instance.g().Remove(Produto.PRODUTO_ID, OPERACAO, _IDASSINATURA, global::A.S.Instance.D().A());
                        }
                        // Runs for both answers. DisplayAlert returns false for the second button,
                        // so a dismissed dialog takes the Duplicar path.
                        pF = commerce.Models.Pedidos.PassoValidaProduto.TESTAINCLUSAO;
                        z();
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.CFP:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS26, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPMARCAOBRIG:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS36, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.AGRUPFAMILIAOBRIG:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS27, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.QTDGZLIMIT:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS28, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPPROFOBRIG:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS37, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.DTENTGZLIMIT:
                        Mensagem = TerminalParams.Instance.getString("");
                        if (Mensagem.Length > 0)
                            await B().DisplayAlert(AppResources.Atencao, Mensagem, AppResources.Ok);
                        else
                            await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS29, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.KITQUANTIDADE:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS30, AppResources.Ok);
                        return;
                    // Flex is read as a rep id here. An id with no matching row leaves an empty
                    // name in the message.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.NRLOTEOBG:
                        string descRepres = (await commerce.Util.Database.GetAsyncConnection(false).FindAsync<REPRES>((Guid)Flex))?.DESCRICAO ?? string.Empty;
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.PedFabNaoPodeConjunto, descRepres, descRepres), AppResources.Ok);
                        return;
                    // Flex is read as a product group id here, with the same empty-name fallback.
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.NRNOTAOBG:
                        string descGrupo = (await commerce.Util.Database.GetAsyncConnection(false).FindAsync<PRODGRUPO>((Guid)Flex))?.DESCRICAO ?? string.Empty;
                        await B().DisplayAlert(AppResources.Atencao, string.Format(AppResources.PedFabNaoPodeConjunto, descGrupo, descGrupo), AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.SERIEFLEX:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS30, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.GRUPLOCALOBRIG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS38, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.PRGZOBG:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS41, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.CUUMVENDELIMIT:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS42, AppResources.Ok);
                        return;
                    case (int)commerce.Models.Pedidos.PedidoProdutos.ValidaProdutoResultRetorno.CUUMBONELIMIT:
                        await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS31, AppResources.Ok);
                        return;
                }

                string _msgunidade;

                // Fetched again for the product's group, whatever id the validation rounds used.
                gIDASSINATURA = global::A.S.Instance.d().A(Produto.ID_PRODGRUPO);

                // The line's stock location is the product's own location when it has one;
                // otherwise it is the order's current location from A.S.Instance.D().A().
                var IDLOCAL = Guid.Empty;
                if (Produto.EstoqueLoc != null)
                    IDLOCAL = Produto.EstoqueLoc.ESTOQUELOC_ID;
                else
                    IDLOCAL = global::A.S.Instance.D().A();

                // AdicionaProduto returns false with the reason in _msgunidade. The reason is
                // shown, and the fields stay as typed for correction. The argument list is
                // positional, so its order must match the method's parameters.
                if (!global::A.S.Instance.g().AdicionaProduto(Produto.PRODUTO_ID, global::A.S.Instance.IDTabPreco,
                    QUANTIDADE, Produto.PrecoTab, PRECOUNIT, PRECOVEN,
                    Produto.Grade != null ? Produto.Grade.ID_GRADE : Guid.Empty,
                    PRECOUNIT - Produto.PrecoTab, DESC1, DESC2, DESC3, DESC4, DESC5, DESC6, DESC7, DESC8, DESC9, DESC10,
                    OPERACAO, 0, 0, "", 0, OBS, Produto.PrecoFlex, Produto.ID_REPRES, Produto.ID_PRODGRPESP, Produto.ID_PRODSUBGRP,
                    PRECOUNITST, PRECOVENST, Produto.PrecoComis, Produto.PrecoDescAut, Produto.PrecoFator, ID_KITPROMO, Produto.ID_PRODGRUPO,
                    Produto.ControlaFlex, gIDASSINATURA, Produto.ControlaFlexTroca, Produto.ControlaFlexBonificacao, Produto.ControlaFlexComodato, Produto.ControlaFlexBrinde,
                    Guid.Empty, Z(), 0, false, Produto.ID_PRODORIGEM, IDLOCAL, Produto.ID_MARCA, Produto.PrecoTabOriginal, Produto.PrecoFlex, Produto.DescontosPorCliente,
                    Produto.LiberaKitFechado, Produto.PrecoCusto, Produto.PrecoReposicao, out _msgunidade))
                {
                    await B().DisplayAlert(AppResources.Atencao, _msgunidade, AppResources.Ok);
                    return;
                }

                // Sets the row colour by operation. A sale is plain gray; the other operations
                // read an int setting under the keys in Dictionary and use it as an ARGB value. An
                // operation outside these five keeps the previous colour.
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Venda) Produto.BackgroundColor = Color.Gray;
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Troca) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_TROCA));
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Bonificacao) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_BONIFICACAO));
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Comodato) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_COMODATO));
                if (OPERACAO == commerce.Models.Pedidos.Operacao.Brinde) Produto.BackgroundColor = Color.FromUint((uint)TerminalParams.Instance.getInt(Dictionary.RPC_F_COR_BRINDE));

                // This local PQ hides the field PQ behind OPERACAO for the rest of the method. The
                // row is found the same way the list groups it: by alternate code when
                // AgruparPorCodigoAlt is on, otherwise by product id. A product absent from
                // ItemsSource simply gets no row colour.
                ProdutoLst PQ;
                if (Produtos.Filtro.AgruparPorCodigoAlt)
                    PQ = ((IEnumerable<ProdutoLst>)Produtos.ItemsSource).FirstOrDefault(MesmoCodigoAlt);
                else
                    PQ = ((IEnumerable<ProdutoLst>)Produtos.ItemsSource).FirstOrDefault(MesmoProdutoId);

                if (PQ != null) PQ.COR = Produto.BackgroundColor;

                // Refreshes the stock text and re-notifies Produto, so the new BackgroundColor
                // reaches the bindings.
                f();
                G();

                if (!g())
                {
                    DESCONTO = DESC2 = DESC3 = DESC4 = DESC5 = DESC6 = DESC7 = DESC8 = DESC9 = DESC10 = 0;
                }

                // The search is cleared only in one-window mode; in two-window mode, the list
                // keeps its search text.
                if (h() && !Pf)
                    Filter = string.Empty;

                // Going back to the first step means the next product is validated in full.
                pF = commerce.Models.Pedidos.PassoValidaProduto.INICIO;
                PW = decimal.Zero;
                Array.Clear(Z(), 0, Z().Length);
                OBS = string.Empty;

                T();
                R();

                // With flag 13, the order's running subtotal is copied after each add.
                if (Pc[13] == '1')
                    LTOTALPED = global::A.S.Instance.Totais.Subtotal;

                // After the add there is at most one follow-up: the authorization notice, else the
                // two-window detail page, else leaving the page when a line is being edited.
                if (Produto.ExigeAutorizacao)
                {
                    await B().DisplayAlert(AppResources.Atencao, AppResources.RES_STLPEDIDOS31, AppResources.Ok);
                }
                else if (Pf)
                {
                    PaginaPrecosDetalhes(true);
                }
                else if (isEdit)
                {
                    await PopAsync();
                }

                // Every 20th item (count 20, 40 and so on), a generation-1 collection is forced.
                if (global::A.S.Instance.g().Count % 20 == 0)
                    GC.Collect(1);
            }
        }
    }
}

namespace a
{
    /// <summary>
    /// The price list's state, settings and commands that the pieces above read, and its
    /// construction by the order screens (new order, kit requisites or benefits, editing a line).
    /// </summary>
    internal partial class PedidoListaPrecosViewModel : commerce.ViewModels.Base
    {
        // Settings keys of the operation colours: the keys A.S.CorProdutoOperacao reads.
        static class Dictionary
        {
            /// <summary>
            /// Each key holds an int setting that z() turns into a colour through a uint cast and
            /// Color.FromUint.
            /// </summary>
            internal const string RPC_F_COR_TROCA = "BKCOLORTROCA", RPC_F_COR_BONIFICACAO = "BKCOLORBONIFICACAO", RPC_F_COR_COMODATO = "BKCOLORCOMODATO", RPC_F_COR_BRINDE = "BKCOLORBRINDE";
        }

        static class Conexoes
        {
            /// <summary>
            /// Resolved from the IoC container on each call; z() uses it to format limit values in
            /// messages.
            /// </summary>
            internal static System.Globalization.CultureInfo getCulture() => commerce.Infrastructure.IoC.Resolver.Resolve<commerce.Services.Platform.Localization.ICultureInfo>().GetCurrentCultureInfo();
        }

        private readonly bool isEdit, isTransferencia;
        private ICommand PN, Pn, PO, Pq, PR, Pr;
        private Xamarin.Forms.Command pe;
        /// <summary>
        /// Pf is two-window mode, Pg an open grade, and PG the one-shot skip read by c(). Po is
        /// stock visibility, Pp the operation button's visibility, Pb the history filter from Load,
        /// and PC the flex control set in z().
        /// </summary>
        private bool Pf, Pg, PG, Po, PP, Pp, PS, Ps, PT, Pt, Pv, Pb, pb, PC;
        /// <summary>
        /// Pc holds the value flags, always at least 20 characters after the constructor; pA is the
        /// commission text behind TextPC.
        /// </summary>
        private string Pc = string.Empty, PV, pA, pK;
        private int PH, pd;
        /// <summary>
        /// PQ backs OPERACAO. PA, Pa and PB are the rep, group and subgroup fixed by Load, which
        /// AbrirFiltro pins.
        /// </summary>
        private Guid PQ, PA, Pa, PB, pC, pc, pD;
        /// <summary>
        /// Py is the discounted unit price set by r(). PW is cleared after a stock refusal and
        /// after an add, and Pw only after a stock refusal. Pu starts at one.
        /// </summary>
        private decimal PU, Pu, PW, Pw, PX, Px, PY, Py, PZ, Pz, pa, pB, pf, pG, pg, pH, ph, pI, pi, pJ, pj;
        /// <summary>
        /// qntGrade starts with 21 slots. A(decimal[]) may replace it with an array of any length,
        /// and the Array.Clear calls use Z().Length, so they follow the current length.
        /// </summary>
        private decimal[] pE = new decimal[0], qntGrade = new decimal[21];
        /// <summary>
        /// The current validation step for z(); it is reset to INICIO after each successful add.
        /// </summary>
        private PassoValidaProduto pF;

        /// <summary>
        /// isEdit: an order line is being changed (after it is saved the list is left).
        /// isTransferencia is kept; no caller opens a transfer yet and nothing here reads it.
        /// </summary>
        public PedidoListaPrecosViewModel(bool isEdit, bool isTransferencia)
        {
            this.isEdit = isEdit;
            this.isTransferencia = isTransferencia;
            Produtos = new global::A.ProdutosViewModel();
            // Two windows: the list alone, the product and its sale fields on a page of their own.
            Pf = global::A.S.Instance.C().OptPedido_IncDuasJanelas;
            // The value flags of the product detail (PRODUTO_CONFIG_VALORES); flags not set read as off.
            Pc = TerminalParams.Instance.getString(TerminalParams.PRODUTO_CONFIG_VALORES).PadRight(20, '0');
            // PH is read from QUANTITY_DECIMAL.
            PH = TerminalParams.Instance.getInt(Configurations.QUANTITY_DECIMAL);
            // The flag is written to the field directly, so no change notice is raised while
            // constructing.
            Po = Pc[4] == '1';
            Pu = decimal.One;
            // The default operation is written to the field, so u() and its U() queries do not run
            // before a product exists.
            PQ = Operacao.Venda;
            CamposAddFocused = false;
            // Each command runs one of the methods of this class. The (Action<object>) cast on
            // TapImagemCommand picks the c(object) overload explicitly.
            ProdutoDetalhesCommand = new Xamarin.Forms.Command(B);
            TapImageLittleCommand = new Xamarin.Forms.Command(C);
            TapImagemCommand = new Xamarin.Forms.Command((Action<object>)c);
            GradeQuantCommand = new Xamarin.Forms.Command(VerGrade);
            OPERACAOCommand = new Xamarin.Forms.Command(V);
            TabPrecoUnitCommand = new Xamarin.Forms.Command(PaginaPrecos);
            ADDCommand = new Xamarin.Forms.Command(_ADDCommand);
            IncluirCommand = new Xamarin.Forms.Command(Estoque);
            DetalhesCommand = new Xamarin.Forms.Command(Adicionar);
            DETALHESToolbarCommand = new Xamarin.Forms.Command(() => PaginaPrecosDetalhes(false));
            FiltroCommand = new Xamarin.Forms.Command(AbrirFiltro);
            LimparFiltrosCommand = new Xamarin.Forms.Command(LimparFiltros);
            BackCommand = new Xamarin.Forms.Command(async () => await PopAsync());
        }

        /// <summary>
        /// Holds the product list, its search text and Filtro, which every filter change in this
        /// class goes through.
        /// </summary>
        public global::A.ProdutosViewModel Produtos { get; }
        public commerce.ViewModels.Produto Produto { get; set; }
        public KITPROM KITPROM { get; private set; }
        /// <summary>
        /// Empty when no kit is set; U(), r() and z() branch on it.
        /// </summary>
        public Guid ID_KITPROMO => KITPROM?.KITPROM_ID ?? Guid.Empty;
        /// <summary>0: the whole kit, 1: its requisites, 2: its benefits.</summary>
        public int ID_KITPROMO_tipo { get; private set; }
        /// <summary>
        /// Read anew on each access from A.S.Instance.D().A().
        /// </summary>
        public Guid ID_ESTOQUELOC => global::A.S.Instance.D().A();
        public Guid ID_PRODGRUPOESP { get; set; }
        public Guid ID_FAVORITO { get; set; }

        public ICommand IncluirCommand { get; }
        /// <summary>The product's own pages (data, stock, prices, photos) for the product id given.</summary>
        public ICommand DetalhesCommand { get; }
        /// <summary>The product and its sale fields on their own page (phone).</summary>
        public ICommand DETALHESToolbarCommand { get; }
        public ICommand FiltroCommand { get; }
        public ICommand LimparFiltrosCommand { get; }
        public ICommand BackCommand { get; }

        /// <summary>The search text of the list; a change reloads it.</summary>
        public string Filter
        {
            get => Produtos.Filter;
            set
            {
                Produtos.Filter = value;
                A(nameof(Filter));
                Property.Invalidate(nameof(FiltrosEmUso));
                A(nameof(FiltrosEmUso));
            }
        }

        /// <summary>
        /// Kept through Property.Get and rebuilt by DescricaoFiltros. Every place that changes a
        /// filter invalidates it and then notifies it.
        /// </summary>
        public string FiltrosEmUso => Property.Get<string>(DescricaoFiltros, null, nameof(FiltrosEmUso));

        /// <summary>
        /// Every Text property goes through here, so all amounts share the app's numeric format.
        /// </summary>
        private static string Formata(decimal valor) => valor.ToString(TerminalParams.Instance.GetAppNumericFormat());
        public decimal Subtotal => PRECOVEN;
        public string TextPrecoUnit => Formata(PRECOUNIT);
        public string TextSubtotal => Formata(PRECOVEN);
        public string TextTotal => Formata(PRECOVENST);
        public string TextBonus => Formata(LFLEX);
        /// <summary>
        /// Shows 0, formatted, when no product is loaded.
        /// </summary>
        public string TextTabela => Formata(Produto?.PrecoTab ?? 0);
        public string TextEstoque => Produto?.ESTOQUE_FORMATADO;
        public string TextPC => pA;

        /// <summary>
        /// Opens the list on a promotional kit: its products, requisites or benefits (tipo 0, 1, 2).
        /// </summary>
        public void SetKitPromo(KITPROM kit, int tipo)
        {
            // The kit and its tipo go into the filter before Search reruns the list. ID_KITPROMO
            // then reads the new kit's id.
            KITPROM = kit;
            ID_KITPROMO_tipo = tipo;
            Produtos.Filtro.Kit = ID_KITPROMO;
            Produtos.Filtro.KitTipoItm = tipo;
            Search();
        }

        /// <summary>
        /// Opens the list on the rep, group and subgroup chosen before it (empty: no filter),
        /// optionally only the products of the client's purchase history.
        /// </summary>
        public void Load(Guid repres, Guid grupo, Guid subgrupo, bool historico)
        {
            // The ids are also kept in PA, Pa, PB and Pb so AbrirFiltro can pin them later. The
            // rep id is always written, empty included, while an empty group or subgroup leaves
            // that filter list as it was instead of clearing it.
            PA = repres;
            Pa = grupo;
            PB = subgrupo;
            Pb = historico;
            Produtos.Filtro.Repres = repres;
            if (grupo != Guid.Empty)
                Produtos.Filtro.Grupo = new List<Guid> { grupo };
            if (subgrupo != Guid.Empty)
                Produtos.Filtro.Subgrupo = new List<Guid> { subgrupo };
            Produtos.Filtro.Historico = historico;
            Search();
        }

        /// <summary>
        /// Reassigns Dictionary to itself so its setter runs with the current filter values.
        /// </summary>
        private void Search() => Produtos.Filtro.Dictionary = Produtos.Filtro.Dictionary;

        /// <summary>
        /// Filter is re-notified so the search box re-reads Produtos.Filter after the clear.
        /// </summary>
        private void LimparFiltros()
        {
            Produtos._LimparFiltrosCommand();
            A(nameof(Filter));
            Property.Invalidate(nameof(FiltrosEmUso));
            A(nameof(FiltrosEmUso));
        }

        private void A(string propertyName) => OnPropertyChanged(propertyName);
        /// <summary>
        /// Returns the stored array itself, so Array.Clear(Z(), ...) clears the grade quantities in
        /// place.
        /// </summary>
        private decimal[] Z() => qntGrade;
        private void A(decimal[] quantidades) => qntGrade = quantidades;

        // Operations the order allows besides a sale.
        private bool UsarTroca() => global::A.S.Instance.C().OptPedido_UsarTroca;
        private bool UsarBonif() => global::A.S.Instance.C().OptPedido_UsarBonif;
        /// <summary>
        /// The new modifier hides the base b(), so code in this class must write base.b() to reach
        /// the base member.
        /// </summary>
        private new bool b() => global::A.S.Instance.C().OptPedido_UsarComodato;
        private bool C() => global::A.S.Instance.C().OptPedido_UsarBrinde;
        /// <summary>
        /// The kit path in U() checks the brinde option through this method.
        /// </summary>
        private bool d() => C();
        private bool DescontoMaximo() => global::A.S.Instance.C().OptEditarPreco_PermiteDesconto;
        // The validator's limit messages show the limits.
        private bool E() => TerminalParams.Instance.getBoolean(TerminalParams.PED_MOSTRAR_LIMITES, false);
        // Stock messages show the stock unless the product hides it.
        private bool F() => !Produto.Estoque_NaoMostrar;
        // Stock refused: the quantity entered is cleared.
        private bool O() => TerminalParams.Instance.getBoolean(TerminalParams.PED_PROD_ESTOQUEZERAR, false);
        // Discounts stay for the next product (g) or start at zero for each product (H).
        private bool g() => TerminalParams.Instance.getBoolean(TerminalParams.PED_MANTER_DESCONTO, false);
        /// <summary>
        /// The exact opposite of g(): when discounts are not kept, r() zeroes them as each product
        /// is loaded.
        /// </summary>
        private bool H() => !g();
        // The search text is cleared after a product is added.
        private bool h() => TerminalParams.Instance.getBoolean(TerminalParams.PED_LIMPAR_BUSCA, false);
        // The unit price can be picked from the product's price tables.
        private bool N() => TerminalParams.Instance.getBoolean(TerminalParams.PED_USAR_TABPRECO_UNIT, false);

        /// <summary>After an item is added: its stock and its row colour are shown again.</summary>
        private void f()
        {
            // Rebuilds the stock text from the stock read through A.S.Instance.D().leEstoqueStr
            // and the unit, using the FORMATTER_ESTOQUEAVK_UNIDADEMEDIDA format.
            Produto.ESTOQUE_FORMATADO = string.Format(SQLCommand.FORMATTER_ESTOQUEAVK_UNIDADEMEDIDA, global::A.S.Instance.D().leEstoqueStr(Produto.PRODUTO_ID), Produto.UNIDADEMEDIDA);
            A(nameof(TextEstoque));
        }

        /// <summary>
        /// Re-notifies Produto, so bindings to its fields, such as the colour set in z(), refresh.
        /// </summary>
        private void G() => A(nameof(Produto));

        /// <summary>The quantity was set from the grade: the price by quantity and the totals follow it.</summary>
        private void t()
        {
            // QUANTIDADE is notified first, then TO_QUANTIDADE runs.
            A(nameof(QUANTIDADE));
            TO_QUANTIDADE();
        }
    }
}
