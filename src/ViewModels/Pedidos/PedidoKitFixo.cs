/*
 * View model for a fixed promotional kit page that turns a chosen number of kits, plus an optional
 * discount or surcharge, into order products. The constructor sets the defaults. Toolbar_OkCommand
 * checks the kit count and the discount limits. In absolute mode it also stores the per-unit
 * amount that AdicionaProdutosDoKit later reads through DescontoAbsUnit, so that check must run
 * before any products are added. AdicionaProdutosDoKit first calls Limpa to drop this kit's
 * earlier products. It then adds each kit item scaled by Quantidade and undoes everything on the
 * first failure. Callers await Result(), which becomes true after OK and false after cancel or
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Resources;
using commerce.Controls;
using commerce.Util;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Infrastructure.SQLite;
using System.Windows.Input;
using System.Linq.Expressions;
using A;
using commerce.Common;

namespace commerce.ViewModels.Pedidos
{
    public class PedidoKitFixo : Base
    {
        /// <summary>
        /// Backing value for QuantMin, starting at 1.
        /// </summary>
        private decimal _max = 1;
        /// <summary>
        /// Number of kits, starting at 1 until the constructor reads QNTKIT from the kit's
        /// products.
        /// </summary>
        private decimal _quantidade = 1;
        private decimal _desconto_min;
        private decimal _desconto;
        private KITPROM _currentKit;

        /// <summary>
        /// Completed with true on OK and with false on cancel or back; Result() hands its task to
        /// the caller.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

        public ICommand InfoCommand { get; private set; }

        public bool ObsIsVisible { get { return Property.Get(() => !string.IsNullOrEmpty(_currentKit.OBS)); } }
        public string Obs { get { return Property.Get(() => _currentKit.OBS); } }
        public bool EstoqueIsVisible { get { return Property.Get(() => _currentKit.TESTARESTOQUE); } }
        public string Estoque { get { return S.Instance.DB.leEstoqueKit(_currentKit.KITPROM_ID, S.Instance.IDPedido).ToString(S.Instance.DB.Format); } }
        /// <summary>
        /// A default DateTime means the date is not set, so the period shows when either end is
        /// set.
        /// </summary>
        public bool PeriodoIsVisible { get { return Property.Get(() => _currentKit.DATA_INI != default(DateTime) || _currentKit.DATA_FIM != default(DateTime)); } }
        /// <summary>
        /// An unset end prints AppResources.ND, so a kit with only a start date reads "De
        /// dd/MM/yyyy até " followed by ND.
        /// </summary>
        public string Periodo { get { return Property.Get(() => "De " + (_currentKit.DATA_INI != default(DateTime) ? _currentKit.DATA_INI.ToString("dd/MM/yyyy") : AppResources.ND) +
             " até " + (_currentKit.DATA_FIM != default(DateTime) ? _currentKit.DATA_FIM.ToString("dd/MM/yyyy") : AppResources.ND)); } }

        public bool QntMinIsVisible { get { return Property.Get(() => _currentKit.QTD_MIN > 0 ) ; } }

        public string QntMin { get { return String.Format("quant.mínima =  {0}", S.Instance.Kits().ProdutosDoKit(_currentKit.KITPROM_ID).Sum(r => r.QUANTIDADE), _currentKit.QTD_MIN ); } }

        public bool ValorMinIsVisible { get { return Property.Get(() => _currentKit.VL_MIN > 0 ); } }
        public string ValorMin { get { return String.Format("Valor Mínimo =  {0}", S.Instance.Kits().ProdutosDoKit(_currentKit.KITPROM_ID).Sum(r => r.PRECOVEN), _currentKit.VL_MIN); } }


        public decimal QuantMin
        {
            get { return _max; }
            set { _max = value; }
        }

        public decimal DescMin
        {
            get { return _desconto_min; }
            set { _desconto_min = value; }
        }

        public decimal Desconto
        {
            get { return _desconto; }
            set { _desconto = value; }
        }

        public decimal Quantidade
        {
            get { return _quantidade; }
            set { _quantidade = value; }
        }

        private string _tipo;
        public string Tipo
        {
            get { return _tipo; }
            set { SetProperty(ref _tipo, value); }
        }

        private string _operacao;
        public string Operacao
        {
            get { return _operacao; }
            set { SetProperty(ref _operacao, value); }
        }

        public IList<string> OperacaoItemsSource
        {
            // Order matters: DescontoPerc and DescontoAbs treat index 0 as a discount (positive)
            // and anything else as a surcharge (negative).
            get { return new List<string> { AppResources.Desconto, AppResources.Acrescimo }; }
        }

        public IList<string> TipoItemsSource
        {
            // Index 0 is percent mode; index 1 is absolute mode, shown with the current culture's
            // currency symbol.
            get { return new List<string> { AppResources.TipoPerc, CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol }; }
        }

        /// <summary>
        /// Nonzero only in percent mode; for example, Tipo percent, Operacao surcharge and Desconto
        /// 5 give -5, while currency mode gives 0.
        /// </summary>
        public decimal DescontoPerc
        {
            // Valor negativo significa um acréscimo.
            get { return Tipo == TipoItemsSource[0] ? (Operacao == OperacaoItemsSource[0] ? 1 : -1) * Desconto : 0; }
        }

        /// <summary>
        /// Mirror of DescontoPerc, nonzero only in absolute mode; the two are never both nonzero.
        /// </summary>
        public decimal DescontoAbs
        {
            // Valor negativo significa um acréscimo.
            get { return Tipo != TipoItemsSource[0] ? (Operacao == OperacaoItemsSource[0] ? 1 : -1) * Desconto : 0; }
        }

        /// <summary>
        /// Per-unit share of an absolute discount; only Toolbar_OkCommand sets it, from the kit
        /// totals.
        /// </summary>
        decimal _descontoAbsUnit = 0;
        public decimal DescontoAbsUnit
        {
            // Returns 0 in percent mode, so a value left over from an earlier absolute
            // confirmation is ignored.
            get => Tipo != TipoItemsSource[0] ? _descontoAbsUnit : 0;
        }

        /// <summary>
        /// Also decides whether Toolbar_OkCommand validates the discount at all.
        /// </summary>
        public bool DescontoIsVisible { get { return _currentKit.DESCMAX > 0 || _currentKit.ACRESMAX > 0; } }

        internal PedidoKitFixo(KITPROM pKit)
        {
            // The tap lock stops repeated taps from pushing the details page twice; the page gets
            // this view model.
            InfoCommand = new Xamarin.Forms.Command(async o =>
            {
                if (AcquireTapLock())
                {
                    await Navigation.PushAsync(PageName.PedidoKitDetalhesPage, this, true);
                    ReleaseTapLock();
                }

            });

            _currentKit = pKit;
            Tipo = TipoItemsSource[0];
            Operacao = OperacaoItemsSource[0];

            // Uses QNTKIT of the first kit product when it is positive; otherwise the kit count
            // stays 1.
            decimal qnt = S.Instance.Kits().ProdutosDoKit(_currentKit.KITPROM_ID).FirstOrDefault()?.QNTKIT ?? 0;

            if (qnt > 0)
                Quantidade = qnt;
            
            Title = _currentKit.DESCRICAO;
        }

        /// <summary>
        /// Each item gets QNTMAXBENEF times Quantidade, priced from the kit value or the table
        /// price and then discounted; a failed item or a stock or missing-product abort clears the
        /// whole kit and alerts.
        /// </summary>
        async Task AdicionaProdutosDoKit()
        {
            await S.Instance.atribuiListaPrecos();

            bool erro = false;
            Limpa();
            // Runs after Limpa, so a count near zero leaves the order without this kit.
            if (Quantidade < 0.00001m)
                return;

            var conferirEstoque = S.Instance.CFG.OptEstoque_ConferirEstoque;

            //Estoque
            decimal[] natur = new decimal[21];

            var db = Util.Database.GetAsyncConnection(false);
            var lstKitprom = await db.Table<KITPROMITM>().Where(k => k.ID_KITPROM == _currentKit.KITPROM_ID).ToListAsync();
            string sErro = AppResources.Vazio;

            foreach (var kitpromitm in lstKitprom)
            {
                // Example: QNTMAXBENEF 2 with 3 kits gives 6; items below 0.01 are skipped.
                var quantidade = kitpromitm.QNTMAXBENEF * Quantidade;
                if (quantidade < 0.01m)
                    continue;

                var produto = await db.FindAsync<PRODUTO>(kitpromitm.ID_PRODUTO);
                // A missing product is skipped when PERMKITPRDINAT is set; otherwise it aborts the
                // kit.
                if (produto == null)
                {
                    if (_currentKit.PERMKITPRDINAT)
                        continue;
                    sErro = AppResources.ProdutoNaoEncontrado;
                    erro = true;
                    break;
                }

                var prod = new Produto(produto.PRODUTO_ID);
                // Stock is checked only for products without ESTNCONFERIR, and a shortage matters
                // only when the stock-check option is on.
                if (!produto.ESTNCONFERIR)
                {
                    // Sets the stock location that is later passed to AdicionaProduto for this
                    // item.
                    if (kitpromitm.ID_ESTOQUELOC != Guid.Empty)
                        S.Instance.Estoque.EstoqueLocal = kitpromitm.ID_ESTOQUELOC;

                    decimal estoque = S.Instance.DB.leEstoque(produto.PRODUTO_ID, kitpromitm.ID_ESTOQUELOC);
                    if (quantidade > estoque & conferirEstoque)
                    {
                        // With ADESTDISP and positive stock, the quantity is cut to what is
                        // available (need 6, stock 4, add 4); otherwise the item is skipped under
                        // PERMKITPRDSEST or the kit is aborted.
                        if (_currentKit.ADESTDISP && estoque > 0)
                        {
                            quantidade = estoque;
                        }
                        else
                        {
                            if (_currentKit.PERMKITPRDSEST)
                                continue;
                            sErro = AppResources.RES_STLPEDIDOS4;
                            erro = true;
                            break;
                        }
                    }
                }

                // Loads statistics for the final quantity before PrecoTab is read.
                prod.LoadEstatisticas(quantidade, Guid.Empty);

                // The kit price wins when it is at least 0.01; otherwise the product's table price
                // is used.
                var precoUnit = kitpromitm.VALOR;
                if (precoUnit < 0.01m)
                    precoUnit = prod.PrecoTab;

                var precoTab = kitpromitm.VALOR;
                var precoOriginal = kitpromitm.VALOR;
                if (precoTab < 0.01m)
                {
                    precoTab = prod.PrecoTab;
                    precoOriginal = prod.PrecoTab;
                }

                // Example: price 10 in absolute mode with 0.5 per unit gives 9.5; in percent mode
                // with 10% it gives 10 × 0.9 = 9.
                precoUnit -= DescontoAbsUnit;
                if (DescontoPerc != 0)
                {
                    decimal fator = 1 - DescontoPerc / 100;
                    precoUnit *= fator;
                }

                string mensagem;
                // Each product is tagged with the kit id so Limpa can find it later; a refusal
                // marks the error but the loop goes on to the remaining items.
                if (!S.Instance.Produtos.AdicionaProduto(produto.PRODUTO_ID, S.Instance.IDTabPreco, quantidade, precoTab, precoUnit, quantidade * precoUnit,
                    Guid.Empty, 0, Desconto, 0, 0, 0, 0, 0, 0, 0, 0, 0,
                    kitpromitm.ID_PEDPRODOPERACAO, 0, 0, AppResources.Vazio, 0, kitpromitm.OBS, 0,
                    produto.ID_REPRES, produto.ID_PRODGRPESP, produto.ID_SUBG, precoUnit, quantidade * precoUnit, 0, 0, 0,
                    _currentKit.KITPROM_ID, produto.ID_GRUPO, produto.CONTROLAFLEX, Guid.Empty,
                    produto.CONTROLAFLEXTROCA, produto.CONTROLAFLEXBONIF, produto.CONTROLAFLEXCOMODATO, produto.CONTROLAFLEXBRINDE,
                    Guid.Empty, natur, Quantidade, _currentKit.CONTROLAFLEX || kitpromitm.CONTROLAFLEX,
                    produto.ID_PRODORIGEM, S.Instance.Estoque.EstoqueLocal, produto.ID_MARCA, precoOriginal,
                    prod.PrecoFlex, prod.DescontosPorCliente, prod.LiberaKitFechado, prod.PrecoCusto, prod.PrecoReposicao, out mensagem))
                {
                    erro = true;
                }
            }

            // Removes whatever was added before the failure; sErro stays AppResources.Vazio when
            // the failure came from AdicionaProduto.
            if (erro)
            {
                Limpa();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    await Dialogs.DisplayAlert(AppResources.Atencao, string.Format("{0} {1}", AppResources.PedKitCancelado, sErro), AppResources.Ok));
            }
        }

        void Limpa()
        {
            // Copies the matching products to a list first, so removing them does not change the
            // collection being enumerated.
            var legado = S.Instance.Produtos.Where(p => p.ID_KITPROM == _currentKit.KITPROM_ID).ToList();

            foreach (var prd in legado)
            {
                S.Instance.Produtos.Remove(prd.ID_PRODUTO, prd.ID_PEDPRODOPERACAO, prd.ID_KITPROM, prd.ID_ESTOQUELOC);
            }
        }

        /// <summary>
        /// Validates, adds the kit's products, closes the page and completes the result with true.
        /// </summary>
        protected override async void Toolbar_OkCommand(object args)
        {
            if (!AcquireTapLock())
                return;

            // A count of zero or less is rejected and the tap lock is released.
            if (Quantidade <= 0)
            {
                await Dialogs.DisplayAlert(AppResources.Atencao, AppResources.PedKitQntKitsDeveSerMaiorQZero, AppResources.Ok);
                ReleaseTapLock();
                return;
            }

            if (DescontoIsVisible)
            {
                decimal desconto;
                // Percent mode uses the signed DescontoPerc as it is.
                if (Tipo == AppResources.TipoPerc)
                {
                    desconto = DescontoPerc;
                }
                else
                {
                    var db = Util.Database.GetAsyncConnection(false);
                    var lstKitprom = await db.Table<KITPROMITM>().Where(k => k.ID_KITPROM == _currentKit.KITPROM_ID).ToListAsync();
                    // Totals for the entered kit count: somaTotKitprom is units and somaKitprom is
                    // value, with items of missing products left out.
                    decimal somaKitprom = 0;
                    decimal somaTotKitprom = 0;
                    foreach (var kitpromitm in lstKitprom)
                    {
                        var produto = await db.FindAsync<PRODUTO>(kitpromitm.ID_PRODUTO);
                        if (produto == null)
                            continue;
                        var precoUnit = kitpromitm.VALOR;

                        // The table-price fallback loads statistics for a single kit's quantity,
                        // not the scaled one.
                        if (precoUnit < 0.01m)
                        {
                            var prod = new Produto(produto.PRODUTO_ID);
                            prod.LoadEstatisticas(kitpromitm.QNTMAXBENEF, Guid.Empty);
                            precoUnit = prod.PrecoTab;
                        }
                        var qtdtotal = kitpromitm.QNTMAXBENEF * Quantidade;
                        somaTotKitprom += qtdtotal;
                        somaKitprom += qtdtotal * precoUnit;
                    }
                    var descontoAbs = DescontoAbs;
                    // Example: value 200 and discount 15 give Floor(7.5) = 7%; with 30 units the
                    // per-unit amount is 0.5. A surcharge of 15 gives Floor(-7.5) = -8%.
                    desconto = somaKitprom != 0 ? decimal.Floor(100 * descontoAbs / somaKitprom) : 0;
                    _descontoAbsUnit = somaKitprom != 0 && somaTotKitprom != 0 ? descontoAbs / somaTotKitprom : 0;
                    // A positive amount under 1% floors to 0; raising it to 0.01 keeps it checked,
                    // so a kit with DESCMAX 0 still rejects it.
                    if (desconto == 0 & _descontoAbsUnit != 0)
                        desconto = (decimal)0.01;
                }
                #region Valida descontos
                if (desconto != 0)
                {
                    // Limits are percentages: DESCMAX applies to discounts and ACRESMAX to the
                    // size of surcharges.
                    if (desconto > 0 && desconto > _currentKit.DESCMAX)
                    {
                        await Dialogs.DisplayAlert(AppResources.Atencao, AppResources.DescMaiorPerm, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }
                    else if (desconto < 0 && -desconto > _currentKit.ACRESMAX)
                    {
                        await Dialogs.DisplayAlert(AppResources.Atencao, AppResources.AcrescMaiorPerm, AppResources.Ok);
                        ReleaseTapLock();
                        return;
                    }
                }
                #endregion
            }

            // Products are added before the page closes, so the caller sees the updated order when
            // Result completes.
            await AdicionaProdutosDoKit();
            await Navigation.PopAsync();
            _tcs.SetResult(true);
        }

        /// <summary>
        /// Closes the page and completes the result with false without changing the order.
        /// </summary>
        protected override async void Toolbar_CancelCommand(object args)
        {
            if (AcquireTapLock())
            {
                await Navigation.PopAsync();
                _tcs.SetResult(false);
            }
        }

        #region CompletionSource

        /// <summary>
        /// Completes the result with false and leaves the back handling to the base class.
        /// </summary>
        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            
            if (AcquireTapLock())
            {
                _tcs.SetResult(false);
            }

            return base.OnBackButtonPressed(sender, e);
        }

        /// <summary>
        /// Callers await this to learn whether the kit was confirmed.
        /// </summary>
        public Task<bool> Result()
        {
            return _tcs.Task;
        }

        #endregion CompletionSource

    }
}
