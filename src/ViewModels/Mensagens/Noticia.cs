/*
 * Loads news rows (FLASH) from the local SQLite database, optionally limited to one FLASHCANAL,
 * sorts them by DATA_INICIO through reflection and publishes them as MiniNoticia summaries for the
 * view. Loading starts from the constructor and runs again after a detail page is pushed and after
 * the filter modal returns; each run replaces the whole list. Both tap handlers share the base tap
 * lock, so a second tap during navigation is ignored. The filter modal's result updates the
 * current channel and the page title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using commerce.DB;
using commerce.Infrastructure.SQLite;
using MiniNoticia = commerce.Models.Mensagens.Noticia.MiniNoticia;
using commerce.Resources;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels.Mensagens
{
    public class Noticia : Base
    {
        List<MiniNoticia>                                   miniNoticias;
        public List<MiniNoticia>                            lMiniNoticias
        {
            get => miniNoticias;
            set => SetProperty(ref miniNoticias, value);
        }
        FLASHCANAL                                          flashcanal;
        public FLASHCANAL                                   oFlashcanal
        {
            get => flashcanal;
            set => SetProperty(ref flashcanal, value);
        }
        public Dictionary<string, long>                     dic;
        private PropertyInfo                                propriedadeOrdem;
        bool                                                ordemDecrescente;

        List<FLASH>                                         listaFlash;
        TaskCompletionSource<bool>                          tcsNoticia = new TaskCompletionSource<bool>();

        public Noticia()
        {
            configuraOrdenacao();
            carregaNoticias();
        }
        void configuraOrdenacao()
        {
            // The sort key is looked up by name once. GetValue then reads DATA_INICIO from each
            // row as a boxed object, and OrderBy compares those boxed values.
            propriedadeOrdem    = typeof(FLASH).GetRuntimeProperty("DATA_INICIO");
            ordemDecrescente   = true;
        }
        void carregaNoticias(FLASHCANAL oCanal = null)
        {
            // carregaNoticias returns before the query runs. lMiniNoticias is assigned only when
            // the background work finishes, and its change notification comes from SetProperty.
            Task.Factory.StartNew(async () => {

            SQLiteAsyncConnection connFLASH = commerce.Util.Database.GetAsyncConnection();
            // With a channel, only rows whose ID_FLASHCANAL equals its FLASHCANAL_ID are read. A
            // null channel reads every row.
            if (oCanal != null)
                    listaFlash =  await connFLASH.Table<FLASH>().Where(f => f.ID_FLASHCANAL == oCanal.FLASHCANAL_ID).ToListAsync();
                else
                    listaFlash = await connFLASH.Table<FLASH>().ToListAsync();

                // configuraOrdenacao sets this flag to true, which puts the newest DATA_INICIO
                // first.
                if (ordemDecrescente == true)
                    listaFlash = listaFlash.OrderByDescending(f => propriedadeOrdem.GetValue(f, null)).ToList().ToList();
                else
                    listaFlash = listaFlash.OrderBy(f => propriedadeOrdem.GetValue(f, null)).ToList().ToList();

                lMiniNoticias = montaSource(listaFlash);
            });
        }
        public List<MiniNoticia> montaSource(List<FLASH> list)
        {
            List<MiniNoticia> lRetorno = new List<MiniNoticia>();
            // Cutoff for showing an end date. For example, a DATA_FIM of 31 Dec 2099 is after the
            // cutoff and shows as "", while 15 Mar 2025 is formatted with formatoDataString.
            DateTime          aux      = new DateTime(2030, 1, 1);

            foreach (FLASH item in list)
            {
                bool jaLido = false;
                // A message counts as read once QTD_VISTA reaches QTD_VEZES: 3 views of 3 gives
                // jaLido true, and a QTD_VEZES of 0 makes every message read. naoLido is set to
                // the inverse so the view can bind either flag.
                if(item.QTD_VISTA >= item.QTD_VEZES)
                {
                    jaLido = true;
                }
                if (item.DATA_FIM > aux)
                {
                    lRetorno.Add(new MiniNoticia() { ASSUNTO = item.ASSUNTO, DATA_FIM = "", DATA_INICIO = item.DATA_INICIO.ToString(AppResources.formatoDataString), ID_FLASH = item.FLASH_ID, jaLido = jaLido, naoLido = !jaLido });
                }
                else
                {
                    lRetorno.Add(new MiniNoticia() { ASSUNTO = item.ASSUNTO, DATA_FIM = item.DATA_FIM.ToString(AppResources.formatoDataString), DATA_INICIO = item.DATA_INICIO.ToString(AppResources.formatoDataString), ID_FLASH = item.FLASH_ID, jaLido = jaLido, naoLido = !jaLido });
                }
            }

            return lRetorno;
        }

        public async void NoticiaSelecionada(MiniNoticia oMiniNoticia)
        {
            if (AcquireTapLock()){
                // After the push completes, the list reloads with the current channel filter. The
                // tap lock is released only after that reload starts.
                await Application.Current.MainPage.Navigation.PushAsync(new Noticias_DetalhesPage(oMiniNoticia.ID_FLASH));
                carregaNoticias(oFlashcanal);
                ReleaseTapLock();
            }
        }
        public async void FiltroCommand()
        {
            if (AcquireTapLock()){
                // Guid.Empty tells the filter page that no channel is currently selected.
                var filtroPage = new NoticiaFiltro(oFlashcanal == null ? Guid.Empty : oFlashcanal.FLASHCANAL_ID);
                await     this.a().PushModalAsync(PageName.Noticias_FiltroPage, filtroPage, true);

                // Result completes when the filter's OK or cancel sets it. Any non-string result,
                // including null from OK with no channel chosen, replaces oFlashcanal; a string
                // result leaves it unchanged.
                object oRetorno = await filtroPage.Result();
                if (oRetorno is string == false)
                    oFlashcanal = (FLASHCANAL)oRetorno;

                carregaNoticias(oFlashcanal);

                // The title shows the channel's description only while a channel filter is active.
                if (oFlashcanal != null)
                    Title = AppResources.noticias + " - " + oFlashcanal.DESCRICAO;
                else
                    Title = AppResources.noticias;
                ReleaseTapLock();
                filtroPage = null;
            }            
        }
    }
}
