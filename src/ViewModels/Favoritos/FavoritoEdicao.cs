/*
 * View model for creating or editing a favourites list: a title plus a set of product ids held in
 * FavoritosExtensions.Instance.LFavoritoProdutosMem, grouped by alternate code. The constructor
 * resets to a new record and starts the product load. AplicaFiltro switches to edit mode, waits
 * for the products to be published, and then replays the stored ids through _AddFavoritoCommand.
 * That method toggles each product in or out of the dictionary and recounts Total. Saving checks
 * the title and the selection, rewrites the FAVORITO row and all its FAVORITO_PRODUTO rows, and
 * then leaves the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.DB;
using commerce.Util;
using Nextdata.Extensions;
using System.Collections.Generic;
using commerce.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Extensions;
using commerce.Terminal;

namespace commerce.ViewModels.Favoritos
{
    class FavoritoEdicao : Base
    {
        /// <summary>
        /// The product list the user picks from; its ItemsSource is searched when stored ids are
        /// replayed, and its Filtro.Dictionary is reassigned to refresh it.
        /// </summary>
        global::A.ProdutosViewModel _Produtos = new global::A.ProdutosViewModel();
        public global::A.ProdutosViewModel Produtos
        {
            get { return _Produtos; }
            private set
            {
                _Produtos = value;
            }
        }

        /// <summary>
        /// Starts as the prompt text, but the constructor's call to Clear replaces it with an empty
        /// string.
        /// </summary>
        string _Titulo = Resources.AppResources.TituloPrompt;
        public string Titulo
        {
            get { return _Titulo; }
            set { SetProperty(ref _Titulo, value, nameof(Titulo)); }
        }

        Int32 _Total = 0;
        /// <summary>
        /// Number of selected products: the sum of the list lengths across every key of
        /// LFavoritoProdutosMem, not the number of keys.
        /// </summary>
        public Int32 Total
        {
            get { return _Total; }
            set
            {
                SetProperty(ref _Total, value, nameof(Total));
            }
        }

        /// <summary>
        /// True until AplicaFiltro loads an existing record; it decides whether
        /// CarregaListaProdutos reads stored ids or starts from an empty dictionary.
        /// </summary>
        bool _IsNew = true;
        /// <summary>
        /// The record being edited; Clear sets a fresh instance, so Validate, CarregaListaProdutos
        /// and the save can read it without a null check.
        /// </summary>
        FAVORITO _oFavorito;

        public Command SalvarCommand { get; set; }
        public Command CancelarCommand { get; set; }
        public Command AddFavoritoCommand { get; set; }

        public FavoritoEdicao()
        {
            // Relacionar os comandos com os métodos
            SalvarCommand = new Command(_SalvarCommand);
            CancelarCommand = new Command(_CancelarCommand);
            AddFavoritoCommand = new Command(_AddFavoritoCommand);

            // Limpar as variáveis, e seta os "INotifyPropertyChanged"
            Clear();

            // Runs after Clear, so with _IsNew still true the in-memory selection starts as an
            // empty dictionary.
            CarregaLista();
        }

        /// <summary>
        /// Call this after construction to edit an existing favourite; it sets shared
        /// FavoritosExtensions state that the product list reads.
        /// </summary>
        public void AplicaFiltro(FAVORITO oFavorito)
        {
            _IsNew = false;
            _oFavorito = oFavorito;

            FavoritosExtensions.Instance.Favorito_ID = _oFavorito.FAVORITO_ID;
            FavoritosExtensions.Instance.NaoProcurarFavoritos = false;
            global::A.ProdutosViewModel.ProdutoFiltro oResult = Produtos.Filtro;
            // The stored ids are looked up among the loaded rows, so they are replayed once the
            // load started here has published them.
            System.ComponentModel.PropertyChangedEventHandler carregado = null;
            // The handler removes itself on the first ItemsSource change, so the replay runs once;
            // it is queued on the main thread because the load may publish from a worker thread.
            carregado = (s, e) => { if (e.PropertyName == nameof(Produtos.ItemsSource)) { Produtos.PropertyChanged -= carregado; Device.BeginInvokeOnMainThread(CarregaListaProdutos); } };
            // Subscribed before the filter is reassigned below, so an ItemsSource change raised by
            // that reassignment is not missed.
            Produtos.PropertyChanged += carregado;
            // Reassigns the filter's current dictionary unchanged, the same step
            // _CarregaListaProdutos uses after changing the grouping option.
            Produtos.Filtro.Dictionary = oResult.Dictionary;
        }

        public void CarregaLista()
        {
            // These are flags read by the product list; AplicaFiltro sets NaoProcurarFavoritos
            // back to false when an existing record is edited.
            FavoritosExtensions.Instance.NaoProcurarFavoritos = true;
            FavoritosExtensions.Instance.MostrarIconeFavorito = true;
            // The grouping option and the filter reassignment run on a worker thread, while the
            // selection state is reset synchronously below.
            Task.Run(_CarregaListaProdutos);
            CarregaListaProdutos();
        }

        /// <summary>
        /// Every check runs even after one fails, so several alerts can appear in turn; the result
        /// is true only if none fails.
        /// </summary>
        async Task<bool> Validate()
        {
            bool bValido = true;
            if (string.IsNullOrEmpty(_Titulo))
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.TituloEmBranco, Resources.AppResources.Ok);
                bValido = false;
            }

            // A title already used by another record fails; a match with this record's own
            // FAVORITO_ID passes, so an edit may keep its title.
            var oTemPendente = await Database.GetAsyncConnection().Table<FAVORITO>().Where(p => p.TITULO.Equals(_Titulo)).FirstOrDefaultAsync();
            if (oTemPendente != null && (oTemPendente.FAVORITO_ID != _oFavorito.FAVORITO_ID))
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.TituloExistente, Resources.AppResources.Ok);
                bValido = false;
            }
            // A null dictionary and an empty one both count as nothing selected.
            if (FavoritosExtensions.Instance.LFavoritoProdutosMem == null)
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.ListaEmBranco, Resources.AppResources.Ok);
                bValido = false;
            }
            else if (FavoritosExtensions.Instance.LFavoritoProdutosMem.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert(Resources.AppResources.Atencao, Resources.AppResources.ListaEmBranco, Resources.AppResources.Ok);
                bValido = false;
            }

            return bValido;
        }

        /// <summary>
        /// Carrega os produtos selecionados anteriormente dentro da memória
        /// </summary>
        async void CarregaListaProdutos()
        {
            if (!_IsNew)
            {
                List<Guid> lProdutoId = (from p in await Database.GetAsyncConnection().Table<FAVORITO_PRODUTO>().Where(p => p.ID_FAVORITO == _oFavorito.FAVORITO_ID).ToListAsync() select p.ID_PRODUTO).ToList();
                // Each id is passed as a Guid, so _AddFavoritoCommand looks it up among the loaded
                // ItemsSource rows, and an id with no loaded row is skipped. Because that method
                // toggles, an id already in memory is taken out rather than added.
                foreach (Guid ID_PRODUTO in lProdutoId)
                    _AddFavoritoCommand(ID_PRODUTO);

                if (FavoritosExtensions.Instance.LFavoritoProdutosMem != null)
                {
                    // Recounts Total even when no id was replayed; for example, keys holding 2 and
                    // 3 ids give 5.
                    _Total = 0;
                    foreach (List<Guid> list in FavoritosExtensions.Instance.LFavoritoProdutosMem.Values)
                        _Total += list.Count;
                    OnPropertyChanged(nameof(Total));
                }
            }
            else
            {
                FavoritosExtensions.Instance.LFavoritoProdutosMem = new Dictionary<string, List<Guid>>();
                _Total = 0;
                OnPropertyChanged(nameof(Total));
            }
            // Copies the record's title into the editor; for a new record this is whatever a fresh
            // FAVORITO holds.
            _Titulo = _oFavorito.TITULO;
            OnPropertyChanged(nameof(Titulo));
        }

        /// <summary>
        /// Método para salvar o registro
        /// </summary>
        async void _SalvarCommand()
        {
            // The tap lock keeps a second tap from starting another save while this one awaits; it
            // is released on a failed validation so the user can try again.
            if (AcquireTapLock())
            {
                if (!await Validate())
                {
                    ReleaseTapLock();
                    return;
                }

                SQLiteAsyncConnection oSQLiteAsyncConnection = Database.GetAsyncConnection();
                _oFavorito.TITULO = _Titulo;
                _oFavorito.DATAREG = DateTime.Now.ToLocalTime();
                // Inserts a new favourite, or overwrites the edited one by key.
                await oSQLiteAsyncConnection.InsertOrReplaceAsync(_oFavorito);
                // Deletes every existing link row for this favourite, so the inserts below replace
                // the stored selection instead of merging with it.
                var List = await oSQLiteAsyncConnection.QueryAsync<FAVORITO_PRODUTO>(@"DELETE FROM FAVORITO_PRODUTO WHERE ID_FAVORITO = ?", _oFavorito.FAVORITO_ID);
                // Writes one row per id across all alternate-code groups; the grouping keys
                // themselves are not stored.
                foreach (var ID_MEMORIA in FavoritosExtensions.Instance.LFavoritoProdutosMem.Values)
                    foreach (Guid ID in ID_MEMORIA)
                    {
                        FAVORITO_PRODUTO oFavoritoProduto = new FAVORITO_PRODUTO();
                        oFavoritoProduto.ID_PRODUTO = ID;
                        oFavoritoProduto.ID_FAVORITO = _oFavorito.FAVORITO_ID;
                        await oSQLiteAsyncConnection.InsertOrReplaceAsync(oFavoritoProduto);
                    }

                ReleaseTapLock();
                // Closes the page through the same path as cancel.
                _CancelarCommand();
                oSQLiteAsyncConnection = null;
                ReleaseTapLock();
            }
        }

        /// <summary>
        /// Toggles a product in the selection; args is either a product id, as used when replaying
        /// stored ids, or a ProdutoLst row.
        /// </summary>
        public void _AddFavoritoCommand(object args)
        {
            ProdutoLst oProd = null;
            if (args is Guid)
            {
                // A linear search that stops at the first row with a matching id, leaving oProd
                // null if there is none.
                foreach (ProdutoLst produtolst in Produtos.ItemsSource)
                    if (produtolst.PRODUTO_ID == (Guid)args)
                    {
                        oProd = produtolst;
                        break;
                    }
            }
            else
                oProd = (ProdutoLst)args;

            if (oProd != null)
            {
                List<Guid> lProduto_id = new List<Guid>();
                if (FavoritosExtensions.Instance.LFavoritoProdutosMem == null)
                    FavoritosExtensions.Instance.LFavoritoProdutosMem = new Dictionary<string, List<Guid>>();

                // Grouping key: the alternate code, or the product id as text when there is none,
                // so every product gets a key.
                string codigoalt = String.IsNullOrEmpty(oProd.CODIGOALT) ? oProd.PRODUTO_ID.ToString() : oProd.CODIGOALT;
                // An existing key reuses its list, so products sharing an alternate code share one
                // list; a new key is added with an empty list.
                if (FavoritosExtensions.Instance.LFavoritoProdutosMem.Count > 0 && FavoritosExtensions.Instance.LFavoritoProdutosMem.ContainsKey(codigoalt))
                    lProduto_id = FavoritosExtensions.Instance.LFavoritoProdutosMem[codigoalt];
                else
                    FavoritosExtensions.Instance.LFavoritoProdutosMem.Add(codigoalt, lProduto_id);

                // An id already present is removed and shown with TradeIcon2; an absent one is
                // added and shown with TradeIcon.
                if (lProduto_id.Count > 0 && lProduto_id.Contains(oProd.PRODUTO_ID))
                {
                    lProduto_id.Remove(oProd.PRODUTO_ID);
                    oProd.ProdutoFavorito = ImageSource.FromFile(Resources.AppResources.TradeIcon2);
                    this.OnPropertyChanged(nameof(oProd));
                }
                else
                {
                    lProduto_id.Add(oProd.PRODUTO_ID);
                    oProd.ProdutoFavorito = ImageSource.FromFile(Resources.AppResources.TradeIcon);
                    this.OnPropertyChanged(nameof(oProd));
                }

                // A group left empty loses its key, so a toggle never leaves an empty list behind.
                if (lProduto_id.Count == 0)
                    FavoritosExtensions.Instance.LFavoritoProdutosMem.Remove(codigoalt);
                else
                    FavoritosExtensions.Instance.LFavoritoProdutosMem[codigoalt] = lProduto_id;

                // Example: groups "A" [p1, p2] and "B" [p3] give Total 3; toggling p3 off removes
                // "B", and Total becomes 2.
                _Total = 0;
                foreach (List<Guid> list in FavoritosExtensions.Instance.LFavoritoProdutosMem.Values)
                    _Total += list.Count;
                OnPropertyChanged(nameof(Total));
            }
        }

        /// <summary>
        /// Used by cancel and at the end of a successful save; it calls
        /// FavoritosExtensions.DisposeInstance before popping the page.
        /// </summary>
        public void _CancelarCommand()
        {
            FavoritosExtensions.DisposeInstance();
            Navigation.PopAsync();
        }

        void Clear()
        {
            _oFavorito = new FAVORITO();
            _Titulo = string.Empty;
            OnPropertyChanged(nameof(Titulo));
            _Total = 0;
            OnPropertyChanged(nameof(Total));
            // Produtos itself is not replaced; only its listeners are notified.
            OnPropertyChanged(nameof(Produtos));
        }

        void _CarregaListaProdutos()
        {
            var res = Produtos.Filtro;
            // A user-level grouping setting wins when it exists; otherwise the terminal parameter
            // is used, with false as the default in both cases.
            res.AgruparPorCodigoAlt = UserConfig.Instance.ExistConfig(Resources.AppResources.AgruparPorCodigoAlt) ? UserConfig.Instance.getBoolean(Resources.AppResources.AgruparPorCodigoAlt, false) : TerminalParams.Instance.getBoolean(Resources.AppResources.AgruparPorCodigoAlt, false);
            Produtos.Filtro.Dictionary = res.Dictionary;
        }
    }
}
