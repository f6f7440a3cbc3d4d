/*
 * Backs a modal page where the user picks a news channel, and hands the choice back through a
 * TaskCompletionSource that callers await via Result. The constructor preloads the channel for a
 * given id. CanalSelecionado opens a search page over all channels and updates both oCanal and the
 * label. OK completes the result with the current channel, which may be null; cancel and the back
 * button complete it with the Books.G() value. Each path then pops the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Resources;
using commerce.ViewModels.Sistema;
using Books = aka.bje;

namespace commerce.ViewModels.Mensagens
{
    using BuscaPage = Sistema.BuscaPage;

    public class NoticiaFiltro : Base
    {
        FLASHCANAL                                      oCanal;
        /// <summary>
        /// Holds the "none" text until a channel is loaded or chosen.
        /// </summary>
        string                                          cancelText = AppResources.nenhum;
        public string                                   CancelText
        {
            get => cancelText;
            set => SetProperty(ref cancelText, value);
        }
        /// <summary>
        /// Completed by OK or cancel; the caller awaits its Task through Result.
        /// </summary>
        TaskCompletionSource<object>                    tcsResultado = new TaskCompletionSource<object>();

        internal NoticiaFiltro(Guid CANAL_ID)
        {
            carregaCanal(CANAL_ID);
        }
        /// <summary>
        /// Runs as async void from the constructor, so construction finishes before the channel
        /// loads. CancelText then updates later through SetProperty.
        /// </summary>
        async void carregaCanal(Guid CANAL_ID)
        {
            // Guid.Empty skips the query. If no row matches the id, oCanal stays null and the
            // label keeps its default.
            if (CANAL_ID != Guid.Empty)
            {
                oCanal   = await commerce.Util.Database.GetAsyncConnection().Table<FLASHCANAL>().Where(x => x.FLASHCANAL_ID == CANAL_ID).FirstOrDefaultAsync();

                if (oCanal != null)
                    CancelText = oCanal.DESCRICAO;
            }            
        }
        protected override async void Toolbar_OkCommand(object args)
        {
            if (AcquireTapLock()){             
                // The result is set before popping, so the awaiting caller receives the channel,
                // or null if none was chosen.
                tcsResultado.SetResult(oCanal);
                await   this.a().PopModalAsync();
                
                ReleaseTapLock();
            }            
        }
        protected override async void Toolbar_CancelCommand(object args)
        {
            if (AcquireTapLock()){
                // Cancel completes with the Books.G() value instead of a channel, which the caller
                // tells apart from a FLASHCANAL.
                tcsResultado.SetResult(Books.G());
                await this.a().PopModalAsync();

                ReleaseTapLock();
            }
        }
        internal override bool? OnBackButtonPressed(object obj, EventArgs e)
        {
            // The back button is routed through cancel; returning true reports the press as
            // handled.
            Toolbar_CancelCommand(null);
            return true;
        }
        public async void CanalSelecionado()
        {
            if (AcquireTapLock())
            {
                // All channels are read fresh each time the search page opens.
                List<FLASHCANAL>                listCanal  = await Util.Database.GetAsyncConnection().Table<FLASHCANAL>().ToListAsync();
                object                          oRetorno   = null;
                BuscaPage                       buscaPage  = new BuscaPage(listCanal, Books.aJ(), Books.G(), null);
                    buscaPage.Title                        = AppResources.selecione;
                    buscaPage.NoneLabel                    = AppResources.nenhum;

                oRetorno = await buscaPage.Result();

                //Precisa para ele atualizar os dados na tela
                if (oRetorno == null){
                    // A null result keeps the current oCanal and only rewrites the label from it.
                    CancelText = oCanal != null ? oCanal.DESCRICAO : AppResources.nenhum;
                }else if (oRetorno.Equals(Books.G())){
                    CancelText = AppResources.nenhum;
                    oCanal = null;
                }else{
                    CancelText = ((FLASHCANAL)oRetorno).DESCRICAO;
                    oCanal = (FLASHCANAL)oRetorno;
                }
                ReleaseTapLock();
            }                                           
        }
        public Task<object> Result()                    => tcsResultado.Task;
    }
}
