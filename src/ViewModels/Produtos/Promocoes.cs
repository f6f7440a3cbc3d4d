/*
 * View model for a modal promotions screen that a caller opens and awaits for the promotion the
 * user picks. Result() pushes the screen and hands back a pending task. setResult pops the modal
 * and completes that task with the chosen promotion, or with null on cancel or back. The list
 * comes from local SQLite banners that reference a kit. While S.Instance.Aberto is true, banners
 * of brands returned by the client query are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using A;
using commerce.DB;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Infrastructure.SQLite;
using commerce.Util;
using Nextdata.Extensions.Linq;
using Xamarin.Forms;
using commerce.Common;

namespace commerce.ViewModels.Produtos
{
    public class Promocoes : Base
    {
        /// <summary>
        /// Created anew by each Result() call and completed once by setResult; the modal flag keeps
        /// a second completion from being attempted.
        /// </summary>
        private TaskCompletionSource<object> resultado;
        private bool modal;

        public Promocoes()
        {
        }

        /// <summary>
        /// Does nothing unless the screen was opened through Result(). The modal is popped before
        /// the awaiting caller is resumed; a second call does nothing until Result() opens the
        /// screen again.
        /// </summary>
        public async void setResult(Promocao promocao)
        {
            if (modal)
            {
                modal = false;
                await base.a().PopModalAsync();
                resultado.SetResult(promocao);
            }
        }

        /// <summary>
        /// modal is set before the push so that cancel or back can already complete the task; the
        /// push is not awaited, so the task returns at once.
        /// </summary>
        public Task<object> Result()
        {
            modal = true;
            resultado = new TaskCompletionSource<object>();
            base.a().PushModalAsync(PageName.Promocoes, this, true);
            return resultado.Task;
        }

        /// <summary>
        /// Loaded through Property.Get with CarregarPromocoes as the loader.
        /// </summary>
        public List<Promocao> ItemsSource => Property.Get<List<Promocao>>(CarregarPromocoes, null, aka.bje.HB());

        private async Task<List<Promocao>> CarregarPromocoes()
        {
            var lista = new List<Promocao>();
            try
            {
                var connection = Database.GetAsyncConnection(false);

                // Stays empty unless S.Instance.Aberto is true; then it holds the Guid ids the
                // query returns for the current CLIENTE_ID.
                var marcasbloqueadas = new HashSet<Guid>();
                if (S.Instance.Aberto)
                    marcasbloqueadas = (await connection.QueryAsync<commerce.Infrastructure.Tuple<Guid>>(aka.bje.aIG(), S.Instance.Cliente.CLIENTE_ID)).Select(c => c.Item1).ToList().ToHashSet();

                // Kits are read once and matched in memory by KITPROM_ID; a banner without a
                // matching kit gets null Descricao and Obs.
                var kits = await connection.Table<KITPROM>().ToListAsync();

                // Example: with Aberto true and brand X in the blocked set, a banner with ID_MARCA
                // X is skipped, but one with an empty ID_MARCA stays. Results follow ORDEM, and
                // the image path is the configured prefix plus BANNER_ID.
                return (await connection.Table<BANNER>().Where(c => c.ID_KIT != Guid.Empty && (c.ID_MARCA == Guid.Empty || S.Instance.Aberto == false || !marcasbloqueadas.Contains(c.ID_MARCA))).OrderBy(c => c.ORDEM).ToListAsync()).Select(c => new Promocao
                {
                    IdKitProm = c.ID_KIT,
                    Descricao = kits.Find(d => d.KITPROM_ID == c.ID_KIT)?.DESCRICAO,
                    Obs = kits.Find(d => d.KITPROM_ID == c.ID_KIT)?.OBS,
                    Imagem = ImageSource.FromFile(AppConfig.Instance[aka.bje.aAp()] + c.BANNER_ID)
                }).ToList();
            }
            catch (Exception ex)
            {
                // Any failure is logged and the empty list is returned, so the screen shows no
                // promotions.
                Log.AppendError(ex, aka.bje.aIg(), aka.bje.aIH(), 84);
            }
            return lista;
        }

        protected override void Toolbar_CancelCommand(object args)
        {
            base.Toolbar_CancelCommand(args);
            // Completes the awaiting caller with null, meaning nothing was chosen.
            setResult(null);
        }

        internal override bool? OnBackButtonPressed(object sender, EventArgs e)
        {
            // Back also completes with null before returning true.
            setResult(null);
            return true;
        }
    }

    /// <summary>
    /// Plain holder for one list row, filled by CarregarPromocoes.
    /// </summary>
    public class Promocao
    {
        private Guid idKitProm;
        private string descricao;
        private string obs;
        private Xamarin.Forms.ImageSource imagem;

        public Guid IdKitProm
        {
            get
            {
                return idKitProm;
            }
            set
            {
                idKitProm = value;
            }
        }

        public string Descricao
        {
            get
            {
                return descricao;
            }
            set
            {
                descricao = value;
            }
        }

        public string Obs
        {
            get
            {
                return obs;
            }
            set
            {
                obs = value;
            }
        }

        public Xamarin.Forms.ImageSource Imagem
        {
            get
            {
                return imagem;
            }
            set
            {
                imagem = value;
            }
        }
    }
}
