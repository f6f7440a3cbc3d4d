/*
 * Backs the screen that lists and edits the products of one promotional kit inside the current
 * order, reading kit rows from the local database through S.Instance. The constructor loads the
 * kit's products in the background and then snapshots them into allBackup. Leaving the page either
 * confirms the kit through the OK toolbar action, which completes Result with true, or goes
 * through OnPopped, which can restore the snapshot and completes Result with false. The details
 * page reuses this same view model, so its pops are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using commerce.DB;
using commerce.Models.Pedidos;
using commerce.Pages.Pedidos.Kits;
using commerce.Resources;
using Xamarin.Forms;
using A;
using commerce.Common;

namespace commerce.ViewModels.Pedidos
{
    public class PedidoKitProdutos : Base
    {
        /// <summary>
        /// Kit whose rules, period, minimums and products this view model shows; every database
        /// query here is keyed by its KITPROM_ID.
        /// </summary>
        KITPROM currKit;
        /// <summary>
        /// Completed at most once: true when the kit is confirmed in Toolbar_OkCommand, false from
        /// OnPopped otherwise; callers wait on it through Result.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletion = new TaskCompletionSource<bool>();

        /// <summary>
        /// Copy of the kit's products as first loaded, used by OnPopped to put the order back; null
        /// after confirmation, so nothing is restored.
        /// </summary>
        List<PedidoProduto> allBackup;

        internal PedidoKitProdutos(KITPROM kitprom)
        {
            this.currKit = kitprom;
            this.Title = this.currKit.DESCRICAO;

            this.RequisitosCommand = new Command(RequisitosExec);
            this.BeneficiosCommand = new Command(BeneficiosExec);
            this.InfoCommand = new Command(InfoExec);
            this.RemoverCommand = new Command(RemoverExec);

            // Callback runs after the background load finishes, so the snapshot holds the list as
            // it was when the page opened.
            this.SearchRemote().ContinueWith(Callback);
        }

        protected override async void Toolbar_OkCommand(object args)
        {
            // The tap lock is released only on the failed-validation path, after the alert closes.
            if (this.AcquireTapLock())
            {
                string sErr;
                // sErr carries the message shown to the user when the kit's rules are not met.
                var valida = S.Instance.BancoDados().ValidaKitPromocional(this.currKit.KITPROM_ID, out sErr);

                if (!valida)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.DisplayAlert(AppResources.Atencao, sErr, AppResources.Ok);
                        this.ReleaseTapLock();
                    });
                }
                else
                {
                    // The backup is cleared before the pop so that OnPopped, which runs
                    // on navigation, does not restore the old items over the confirmed kit.
                    S.Instance.BancoDados().GravaValidaKitPromocional(this.currKit.KITPROM_ID);

                    this._taskCompletion.TrySetResult(true);

                    this.allBackup = null;

                    await this.Navigation.PopAsync();
                }
            }
        }

        public Task Result()
        {
            return this._taskCompletion.Task;
        }

        internal override void OnAppearing()
        {
            base.OnAppearing();

            this.SearchRemote();
        }

        /// <summary>
        /// Runs on every pop from this navigation stack, including pops of other pages that share
        /// this view model.
        /// </summary>
        internal override async void OnPopped(object sender, EventArgs e)
        {
            var navigationEventArgs = e as NavigationEventArgs;

            if (navigationEventArgs != null)
            {
                // The details page is pushed with this same view model by InfoExec, so closing it
                // must not restore or complete anything.
                if (navigationEventArgs.Page is Pedido_KitDetalhesPage)
                    return;

                // Only asks while the kit is unconfirmed; a successful OK has already set the
                // result to true.
                if (navigationEventArgs.Page is Pedido_KitProdutosPage && this._taskCompletion.Task.Status != TaskStatus.RanToCompletion)
                {
                    if (!await this.DisplayAlert(AppResources.msgAlertTitle, BibliotecaTraducao.Biblioteca.msgKitPromDesejaVoltarEditar, AppResources.sim, AppResources.nao))
                    {
                        // Answering no pushes the products page again with this view model, and
                        // nothing is restored or completed.
                        await this.Navigation.PushAsync(PageName.PedidoKitProdutosPage, this, true);
                        return;
                    }
                }
            }

            // allBackup is null after confirmation or before the first load finishes, and then the
            // order is left as it is.
            if (this.allBackup != null)
            {
                // Como o objeto foi colocado em memória a quantidade de uma regra será limpa e qualquer outra irá dar problema
                this.Product_RemoveFromOther();

                foreach (var item in this.allBackup)
                {
                    // Only items whose KITVALIDADO flag is set are added back; the others stay out
                    // of the order.
                    if (item.KITVALIDADO)
                    {
                        string sErr;
                        S.Instance.Pedido.AdicionaProduto(item, out sErr);
                    }
                }
            }

            // Any exit that did not confirm the kit completes Result with false.
            if (this._taskCompletion.Task.Status != TaskStatus.RanToCompletion)
            {
                this._taskCompletion.TrySetResult(false);
            }
        }

        public bool ObsIsVisible
        {
            get
            {
                // Shown only when the kit has non-empty observations.
                return this.Property.Get<bool>(() => !string.IsNullOrEmpty(currKit.OBS));
            }
        }
        public string Obs
        {
            get
            {
                return this.Property.Get<string>(() => currKit.OBS);
            }
        }
        public bool EstoqueIsVisible
        {
            get
            {
                return this.Property.Get<bool>(() => currKit.TESTARESTOQUE);
            }
        }

        public string Estoque
        {
            get
            {
                // Read from the stock database each time, not through Property.Get, formatted with
                // that database's own format string.
                return S.Instance.BancoDadosEstoque().leEstoqueKit(currKit.KITPROM_ID, S.Instance.IDPedido).ToString(S.Instance.BancoDadosEstoque().Format);
            }
        }

        public bool PeriodoIsVisible
        {
            get
            {
                // DateTime.MinValue marks an unset date, so the period is shown when at least one
                // end is set.
                return this.Property.Get<bool>(() => currKit.DATA_INI != DateTime.MinValue || currKit.DATA_FIM != DateTime.MinValue);
            }
        }
        public string Periodo
        {
            get
            {
                // Each end is formatted with msgKitPromDe, falling back to AppResources.ND when
                // that date is DateTime.MinValue, and the two parts are joined by msgKitPromAte.
                return this.Property.Get<string>(() => string.Format(BibliotecaTraducao.Biblioteca.msgKitPromDe, currKit.DATA_INI != DateTime.MinValue ? currKit.DATA_INI.ToString(BibliotecaTraducao.Biblioteca.mskDataReduzida) : AppResources.ND) + BibliotecaTraducao.Biblioteca.msgKitPromAte + string.Format(BibliotecaTraducao.Biblioteca.msgKitPromDe, currKit.DATA_FIM != DateTime.MinValue ? currKit.DATA_FIM.ToString(BibliotecaTraducao.Biblioteca.mskDataReduzida) : AppResources.ND));
            }
        }
        public bool RequisitosIsVisible
        {
            get
            {
                // Kits with TIPO 4 hide the requisites section; BeneficiosExec and RemoverExec
                // also treat that type apart.
                return !(currKit.TIPO == 4);
            }
        }
        public bool QntMinIsVisible
        {
            get
            {
                return this.Property.Get<bool>(() => currKit.QTD_MIN > 0);
            }
        }
        public string QntMin
        {
            get
            {
                // Shows the summed QUANTIDADE of the kit's products against the kit minimum, e.g.
                // products with 2 and 3 and QTD_MIN 10 give "5 / 10".
                return string.Format("{0} / {1}", S.Instance.BancoDados().ProdutosDoKit(currKit.KITPROM_ID).Sum(w => w.QUANTIDADE), currKit.QTD_MIN);
            }
        }
        public bool ValorMinIsVisible
        {
            get
            {
                return this.Property.Get<bool>(() => currKit.VL_MIN > 0);
            }
        }
        public string ValorMin
        {
            get
            {
                // Same form as QntMin, but sums each product's PRECOVEN against VL_MIN.
                return string.Format("{0} / {1}", S.Instance.BancoDados().ProdutosDoKit(currKit.KITPROM_ID).Sum(w => w.PRECOVEN), currKit.VL_MIN);
            }
        }

        private ICommand requisitosCommand;
        public ICommand RequisitosCommand
        {
            get { return requisitosCommand; }
            private set { requisitosCommand = value; }
        }

        /// <summary>
        /// Opens the price list on the kit's requisites (selector 1), either through the two-window
        /// hierarchy or by pushing the price list page.
        /// </summary>
        private async void RequisitosExec(object obj)
        {
            if (S.Instance.Configuracoes().OptPedido_IncDuasJanelas)
            {
                await ListaPrecosDuasJanelas.AbrirKit(false, this.currKit.KITPROM_ID, 1);
            }
            else
            {
                var args = new global::a.PedidoListaPrecosViewModel(false, false);

                args.SetKitPromo(this.currKit, 1);

                await this.Navigation.PushAsync(PageName.PedidoListaPrecosPage, args, true);
            }
        }

        private ICommand beneficiosCommand;
        public ICommand BeneficiosCommand
        {
            get { return beneficiosCommand; }
            private set { beneficiosCommand = value; }
        }

        private async void BeneficiosExec(object obj)
        {
            // TIPO 4 kits have no benefits list to open.
            if (this.currKit.TIPO == 4)
                return;

            if (S.Instance.Configuracoes().OptPedido_IncDuasJanelas)
            {
                await ListaPrecosDuasJanelas.AbrirKit(false, this.currKit.KITPROM_ID, 2);
            }
            else
            {
                var args = new global::a.PedidoListaPrecosViewModel(false, false);

                args.SetKitPromo(this.currKit, 2);

                await this.Navigation.PushAsync(PageName.PedidoListaPrecosPage, args, true);
            }
        }

        private ICommand infoCommand;
        public ICommand InfoCommand
        {
            get { return infoCommand; }
            private set { infoCommand = value; }
        }

        private async void InfoExec(object obj)
        {
            if (this.AcquireTapLock())
            {
                await this.Navigation.PushAsync(PageName.PedidoKitDetalhesPage, this, true);

                // Released after the push finishes, so repeated taps cannot stack several details
                // pages.
                this.ReleaseTapLock();
            }
        }

        private ICommand removerCommand;
        public ICommand RemoverCommand
        {
            get { return removerCommand; }
            private set { removerCommand = value; }
        }

        private async void RemoverExec(object obj)
        {
            // For TIPO 4 the whole kit is removed from the order and the list is reloaded from the
            // database, ignoring the selection.
            if (this.currKit.TIPO == 4)
            {
                this.Product_RemoveFromOther();

                await this.SearchRemote();

                return;
            }

            if (this.SelectedItem != null)
            {
                commerce.Models.Pedidos.PedidoProduto produto = this.SelectedItem;

                // Removes the line from the order by the product, operation, kit and stock
                // location together, then drops it from the visible list.
                S.Instance.Pedido.Remove(produto.ID_PRODUTO, produto.ID_PEDPRODOPERACAO, produto.ID_KITPROM, produto.ID_ESTOQUELOC);

                this.ItemsSource.Remove(produto);

                this.SelectedItem = null;

                // Removing a product can change whether the kit is still valid, so the colour is
                // recomputed.
                this.Property.Invalidate(nameof(StatusColor));
            }
        }

        private ObservableCollection<PedidoProduto> itemsSource;
        public ObservableCollection<PedidoProduto> ItemsSource
        {
            get { return itemsSource; }
            private set { this.SetProperty(ref itemsSource, value); }
        }

        private PedidoProduto selectedItem;

        public PedidoProduto SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; }
        }

        public Color StatusColor
        {
            get
            {
                return this.Property.Get<Color>(() =>
                {
                    string sErr;
                    var valida = S.Instance.BancoDados().ValidaKitPromocional(this.currKit.KITPROM_ID, out sErr);

                    // Green when the database accepts the kit's current products, red otherwise;
                    // the message is discarded here.
                    return valida ? Color.LimeGreen : Color.Red;
                });
            }
        }

        /// <summary>
        /// Runs on a worker thread and replaces ItemsSource with a new collection instead of
        /// editing the old one.
        /// </summary>
        Task SearchRemote()
        {
            return Task.Run(() =>
            {
                var items = S.Instance.BancoDados().ProdutosDoKit(this.currKit.KITPROM_ID);

                this.ItemsSource = new ObservableCollection<PedidoProduto>(items);

                // The reloaded products may change validity, so the status colour is recomputed.
                this.Property.Invalidate(nameof(StatusColor));
            });
        }

        void Product_RemoveFromOther()
        {
            // ToList takes a snapshot first, so removals do not alter the sequence being
            // enumerated.
            foreach (var item in S.Instance.Pedido.Where(w => this.Product_RemoveFilter(w)).ToList())
            {
                PedidoProduto produto = item as PedidoProduto;

                S.Instance.Pedido.Remove(produto.ID_PRODUTO, produto.ID_PEDPRODOPERACAO, produto.ID_KITPROM, produto.ID_ESTOQUELOC);
            }
        }

        bool Product_RemoveFilter(PedidoProduto w)
        {
            // Selects every order line that belongs to the current kit, whatever product or stock
            // location it has.
            return w.ID_KITPROM == currKit.KITPROM_ID;
        }

        void Callback(Task task)
        {
            // Copies the item references into a new list, so later removals from ItemsSource do
            // not shrink the snapshot.
            this.allBackup = new List<PedidoProduto>(this.ItemsSource);
        }
    }

    /// <summary>
    /// Opens the price list on a promotional kit's requisites (1) or benefits (2) through the
    /// representative, group and subgroup steps, which offer those that hold the kit's products.
    /// </summary>
    internal static class ListaPrecosDuasJanelas
    {
        /// <summary>
        /// The call always passes false as its first argument, whatever isEdit holds.
        /// </summary>
        internal static System.Threading.Tasks.Task AbrirKit(bool isEdit, System.Guid kitId, int tipo) =>
            PedidoIncHierarquiaViewModel.PedidoHierarquiaCommandExecute(false, kitId, tipo);
    }
}
