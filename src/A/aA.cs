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

namespace a {
    internal partial class aA: commerce.ViewModels.Base {
        /// <summary>
        /// The tap lock keeps a double tap from opening two products at once. It is released after
        /// the switch even when item is null or of an unlisted type, so later taps still work.
        /// </summary>
        private void B(object item) {
            if (AcquireTapLock()) {
                if (item != null)
                    switch (item) {
                        case ProdutoLst produtoLst: {
                            // When Pf is set, a product picked from the list starts with a zero
                            // quantity, so S() then resets it to the step.
                            if (Pf)
                                QUANTIDADE = 0;
                            c(produtoLst.PRODUTO_ID);
                            break;
                        }
                        case ProdutoGrade produtoGrade:
                            // Grade and string ids arrive as text; new Guid throws on malformed
                            // text, and the lock would then stay held.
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
        /// Pc is a flag string read by position. Position 1 enables the LFLEX sum. Positions 7 and
        /// 3 must both be set for the commission text to be built.
        /// </summary>
        private void R() {
            if (Pc[1] == '1') {
                LFLEX = global::A.S.Instance.H().Sum((PedidoSubpedido subpedido) => subpedido.A());
            }

            if (!(Pc[7] == '1' && Pc[3] == '1')) return;

            // Checking the subtotal first avoids dividing by zero. For example, a commission of 5
            // on a subtotal of 100 shows the formatted 5 followed by "5.00%".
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
        /// The order matters. The operation is checked against U() before S() and r(), so the unit
        /// price and quantities are worked out for an operation this product allows.
        /// </summary>
        private void c(Guid produtoId) {
            CamposAddFocused = false;
            Produto = new Produto(produtoId);
            A(nameof(Produto));
            Pg = Produto.ID_PRODGRADE != Guid.Empty && !Produto.GradeFechada;
            A(Pg);
            // If the current operation isn't offered for this product, the first allowed one is
            // used, or Venda when none are.
            if (!U().Contains(OPERACAO))
                OPERACAO = U().Count > 0 ? U()[0] : Operacao.Venda;
            S();
            r();
            
            // When PG is set, totals, commission and operation visibility are skipped for this one
            // load. The flag is cleared right after, so it only affects a single call.
            if (!PG) {
                T();
                R();
                u();
                if (Pf) a(false);
            }
            PG = false;
        }

        /// <summary>
        /// The plain quantity field and the grade quantity button are never shown together.
        /// </summary>
        private void A(bool visivel) {
            VISIBLEQNT = !visivel;
            VISIBLEQNTCOMMAND = visivel;
        }
        private void r() {
            // When H() is true, every discount level is zeroed before the price is recalculated,
            // so a discount from the last product doesn't carry over.
            if (H())
                DESCONTO = DESC10 = DESC9 = DESC8 = DESC7 = DESC6 = DESC5 = DESC4 = DESC3 = DESC2 = 0;
            Produto.A(QUANTIDADE, ID_KITPROMO);
            Py = s();
            A(nameof(TextPrecoUnit));
        }
        /// <summary>
        /// Grade products keep their quantity as it is; the step rules only apply to single
        /// products.
        /// </summary>
        private void S() {
            if (!Pg) {
                if (TerminalParams.Instance.getBoolean(ParamEnum.PED_PROD_ESTOQUEZERAR, false)) QUANTIDADE = 0;
                if (TerminalParams.Instance.getBoolean(ParamEnum.PED_QNTSALTAR, false)) {
                    // With closed packaging, the step and the default are the package size, so
                    // quantities move in whole packages.
                    if (Produto.EMBFECHADA) {
                        STEPMULTQUANTIDADE = Produto.EMBALAGEM;
                        QUANTIDADEDEFAULT = STEPMULTQUANTIDADE;
                    } else {
                        STEPMULTQUANTIDADE = TerminalParams.Instance.getDecimal(ParamEnum.PED_QNTSALTARQTDE);
                    }
                }

                // A quantity that isn't a multiple of the step is reset to one step. For example,
                // with a step of 6, a quantity of 10 becomes 6. A step of zero makes the % throw.
                if (QUANTIDADE == 0 || QUANTIDADE % STEPMULTQUANTIDADE != 0) {
                    QUANTIDADE = STEPMULTQUANTIDADE;
                    QUANTIDADEDEFAULT = STEPMULTQUANTIDADE;
                }
            }
        }
        /// <summary>
        /// The discounted unit price is rounded up to the next cent, never down. For example, a
        /// table price of 9.99 with a 15% discount gives 8.4915, which becomes 8.50. With no
        /// discount, the table price is returned unchanged.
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
        private void T() {
            // Both totals are cut to two decimals after multiplying, so the line total comes from
            // the full-precision unit price.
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
        private void C(object imagem) {
            if (Produto != null)
                switch (imagem) {
                    case ImageSource imageSource:
                        Produto.ProdutoImagem = imageSource;
                        A(nameof(Produto));
                        break;
                    default:
                        if (imagem is string arquivo && !string.IsNullOrEmpty(arquivo)) {
                            // Removing the "_small" suffix (6 characters) loads the full-size file
                            // instead of the thumbnail.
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
        private void c(object produtoId) {
            if (AcquireTapLock()) {
                if (produtoId != null) {
                    // The unboxing cast throws if produtoId is anything but a Guid. An empty Guid
                    // opens nothing.
                    if ((Guid) produtoId != Guid.Empty)
                        base.a()
                            .PushAsync(PageName.Produto_FotoDetailPage, (Guid) produtoId, true);
                }

                ReleaseTapLock();
            }
        }
        public bool EstoqueIsVisible {
            get {
                return Po;
            }
            set {
                SetProperty(ref Po, value, nameof(Estoque));
            }
        }
        public bool EstoqueLocalIsVisible {
            get {
                var visivel = false;
                // Local stock is only shown when stock is visible and the order separates items by
                // stock location.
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

        public Guid OPERACAO {
            get {
                return PQ;
            }
            set {
                // Dependent refreshes run only when the value actually changes, which avoids loops
                // through u().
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
        public bool DETALHESToolbarIsVisible => Device.Idiom == TargetIdiom.Phone && !Pf;

        public string OPERACAO_DESC {
            get {
                return Operacao.GetOperacaoDesc(OPERACAO);
            }
        }
        /// <summary>
        /// Inside a promotional kit, only operations the kit marks as a benefit for this product,
        /// its group, subgroup or special group are offered. Kit types other than 0 and 2 allow
        /// only Venda.
        /// </summary>
        List<Guid> U() {
            var operacoes = new List<Guid>();
            if (Produto == null) return operacoes;
            var operacoesKit = new List<Guid>();
            if (ID_KITPROMO != Guid.Empty) {
                var conexao = commerce.Util.Database.A(false);
                if (ID_KITPROMO_tipo == 0 || ID_KITPROMO_tipo == 2) {
                    using (conexao.Lock(ParamEnum.COMERC_PED_KITPROMO_OLD)) {
                        var itens = conexao.Table<KITPROMITM>();
                        var operacoesItens = itens
                            .Where(item
                                   => item.ID_KITPROM == ID_KITPROMO && item.ID_PRODUTO == Produto.PRODUTO_ID && item.BENEFICIO)
                            .Select(item => item.OPERACAO).ToList();

                        var grupos = conexao.Table<KITPROMITMGRP>();
                        var operacoesGrupos = grupos
                            .Where(grupo
                                   => grupo.ID_KITPROM == ID_KITPROMO && grupo.ID_PRODGRUPO == Produto.ID_PRODGRUPO &&
                                      grupo.BENEFICIO).Select(grupo => grupo.OPERACAO).ToList();

                        var subgrupos = conexao.Table<KITPROMITMSGRP>();
                        var operacoesSubgrupos = subgrupos
                            .Where(subgrupo
                                   => subgrupo.ID_KITPROM == ID_KITPROMO &&
                                      subgrupo.ID_PRODSUBGRUPO == Produto.ID_PRODSUBGRP && subgrupo.BENEFICIO)
                            .Select(subgrupo => subgrupo.OPERACAO).ToList();

                        var gruposEspeciais = conexao.Table<KITPROMITMGRPESP>();
                        var operacoesGruposEspeciais = gruposEspeciais
                            .Where(grupoEspecial
                                   => grupoEspecial.ID_KITPROM == ID_KITPROMO && grupoEspecial.ID_PRODGRUPOESP == Produto.ID_PRODGRPESP &&
                                      grupoEspecial.BENEFICIO).Select(grupoEspecial => grupoEspecial.OPERACAO).ToList();

                        operacoesKit.AddRange(operacoesItens.Union(operacoesGrupos).Union(operacoesSubgrupos).Union(operacoesGruposEspeciais).Distinct());
                    }
                } else
                    operacoesKit.Add(Operacao.Venda);

                // A kit row whose operation is Guid.Empty counts as Venda.
                if (operacoesKit.Contains(Operacao.Venda) || operacoesKit.Contains(Guid.Empty)) operacoes.Add(Operacao.Venda);
                if (a() && operacoesKit.Contains(Operacao.Troca)) operacoes.Add(Operacao.Troca);
                if (B() && operacoesKit.Contains(Operacao.Bonificacao)) operacoes.Add(Operacao.Bonificacao);
                if (b() && operacoesKit.Contains(Operacao.Comodato)) operacoes.Add(Operacao.Comodato);
                if (d() && operacoesKit.Contains(Operacao.Brinde)) operacoes.Add(Operacao.Brinde);
            } else {
                // An order-wide operation overrides everything when the product doesn't block it,
                // and it is then the only choice.
                if (global::A.S.Instance.PedProdOperacaoID != Guid.Empty &&
                    !Produto.OperacaoBloqueada(global::A.S.Instance.PedProdOperacaoID)) {
                    operacoes.Add(global::A.S.Instance.PedProdOperacaoID);
                    return operacoes;
                }

                if (!Produto.BloqueadoVenda) operacoes.Add(Operacao.Venda);
                if (a() && !Produto.BloqueadoTroca) operacoes.Add(Operacao.Troca);
                if (B() && !Produto.BloqueadoBonificacao) operacoes.Add(Operacao.Bonificacao);
                if (b() && !Produto.BloqueadoComodato) operacoes.Add(Operacao.Comodato);
                if (C() && !Produto.BloqueadoBrinde) operacoes.Add(Operacao.Brinde);
            }

            return operacoes.Distinct().ToList();
        }
        /// <summary>
        /// The operation selector is always shown when there are two or more choices. Otherwise the
        /// PED_PROD_OPCAO_BENEF_ESCONDER parameter decides.
        /// </summary>
        private void u() {
            if (Produto != null && U().Count >= 2)
                Pp = true;
            else
                Pp = !TerminalParams.Instance.getBoolean(ParamEnum.PED_PROD_OPCAO_BENEF_ESCONDER, false);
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
        private void V() {
            if (AcquireTapLock()) {
                // With one operation or none there is nothing to choose. The lock is released
                // before returning, so later taps aren't blocked.
                if (U().Count <= 1) {
                    ReleaseTapLock();
                    return;
                }

                var config = new ActionSheetConfig { Title = AppResources.SelecioneAcao, UseBottomSheet = false};

                if (U().Contains(Operacao.Venda)) {
                    config.Add(AppResources.Venda, aB, null);
                }

                if (U().Contains(Operacao.Troca)) {
                    config.Add(AppResources.Troca, ab, null);
                }

                if (U().Contains(Operacao.Bonificacao)) {
                    config.Add(AppResources.Bonificacao, aC, null);
                }

                if (U().Contains(Operacao.Comodato)) {
                    config.Add(AppResources.Comodato, ac, null);
                }

                if (U().Contains(Operacao.Brinde)) {
                    config.Add(AppResources.Brinde, aD, null);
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
