/*
 * Shows the saved favorites by loading FAVORITO rows from the SQLite database into ListaFavoritos.
 * It also opens the edit page for a new or selected favorite, and deletes a favorite together with
 * its product links. Choosing an item starts navigation through the SelectedFavorito setter, and
 * CarregarFavoritos clears that selection before reloading. Navigation is gated by AcquireTapLock
 * and ReleaseTapLock, and database work runs while holding the connection lock.
 */
using commerce.Common;
namespace commerce.ViewModels.Produtos {
    using global::Acr.UserDialogs;
    using global::commerce.DB;
    using global::commerce.Infrastructure.SQLite;
    using global::commerce.Util;
    using global::SQLite;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Windows.Input;
    using global::Xamarin.Forms;
    using SQLiteConnectionWithLock = global::commerce.Infrastructure.SQLite.SQLiteConnectionWithLock;
    
    public class ProdutoListaFavorito : commerce.ViewModels.Base {
        
        private Command novoCommand;
        
        private Command apagarCommand;
        
        private FAVORITO selectedFavorito;
        
        private List<FAVORITO> listaFavoritos;
        
        public Command NovoCommand {
            get {
                return this.novoCommand;
            }
            set {
                this.novoCommand = value;
            }
        }
        
        public Command ApagarCommand {
            get {
                return this.apagarCommand;
            }
            set {
                this.apagarCommand = value;
            }
        }
        
        public FAVORITO SelectedFavorito {
            get {
                return this.selectedFavorito;
            }
            set {
                // AbrirFavorito runs only when SetProperty returns true. When CarregarFavoritos
                // sets the value to null, this still reaches AbrirFavorito, which then skips
                // navigation.
                if (this.SetProperty(ref this.selectedFavorito, value, aka.bje.gO())) {
                    this.AbrirFavorito();
                }
            }
        }
        
        public System.Collections.Generic.List<FAVORITO> ListaFavoritos {
            get {
                return this.listaFavoritos;
            }
            set {
                this.SetProperty(ref this.listaFavoritos, value, aka.bje.gM());
            }
        }
        
        /// <summary>
        /// ApagarCommand passes its command parameter through to ApagarFavorito.
        /// </summary>
        public ProdutoListaFavorito() {
            this.NovoCommand = new Command(NovoFavorito);
            this.ApagarCommand = new Command(ApagarFavorito);
        }
        
        internal async void NovoFavorito() {
            // When AcquireTapLock returns false the tap is ignored, and the lock is released only
            // after PushAsync completes.
            if (this.AcquireTapLock()) {
                await base.a().PushAsync(PageName.ProdutoFavorito, new global::commerce.ViewModels.Favoritos.FavoritoEdicao(), true);
                this.ReleaseTapLock();
            }
        }
        
        internal async void AbrirFavorito() {
            if (this.AcquireTapLock()) {
                // The selection is null after CarregarFavoritos clears it, so no page is pushed,
                // but the lock is still released.
                if (this.SelectedFavorito != null) {
                    global::commerce.ViewModels.Favoritos.FavoritoEdicao filtros = new global::commerce.ViewModels.Favoritos.FavoritoEdicao();
                    // The edit view model is preloaded with the selected favorite through
                    // AplicaFiltro before it is pushed.
                    filtros.AplicaFiltro(this.SelectedFavorito);
                    await base.a().PushAsync(PageName.ProdutoFavorito, filtros, true);
                }
                this.ReleaseTapLock();
            }
        }
        
        internal void ApagarFavorito(object d) {
            // A parameter that is not a FAVORITO is ignored.
            FAVORITO favorito = d as FAVORITO;
            if (favorito != null) {
                SQLiteConnectionWithLock connection = Database.GetConnection(false);
                using (connection.Lock(aka.bje.aEC())) {
                    // Linked FAVORITO_PRODUTO rows, matched by ID_FAVORITO against the favorite's
                    // FAVORITO_ID, are deleted before the favorite itself, all under one lock, so
                    // no link rows remain for the removed favorite.
                    foreach (FAVORITO_PRODUTO favProd in connection.Table<FAVORITO_PRODUTO>().Where((FAVORITO_PRODUTO f) => (f.ID_FAVORITO == favorito.FAVORITO_ID))) {
                        connection.Delete(favProd, false);
                    }
                    connection.Delete(favorito, false);
                }
                // The reload runs after the using block ends, because CarregarFavoritos takes the
                // connection lock itself.
                this.CarregarFavoritos();
            }
        }
        
        internal void CarregarFavoritos() {
            SQLiteConnectionWithLock connection = Database.GetConnection(false);
            using (connection.Lock(aka.bje.aEc())) {
                // The selection is cleared before the list is replaced with every FAVORITO row.
                this.SelectedFavorito = null;
                this.ListaFavoritos = connection.Table<FAVORITO>().ToList();
            }
        }
    }
}
