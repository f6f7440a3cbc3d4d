/*
 * Loads stored settings into the page's cells when the page is built and writes the edited values
 * back when it disappears, so edits are saved only on leaving the page. Event handlers toggle
 * text-to-speech, run maintenance actions (backup, integrity check, data wipe) and open the store
 * or a log report. The data wipe cancels sync, waits for it to stop and drops the database, then
 * rewrites three settings it read beforehand.
 */
using System;
using Acr.UserDialogs;
using commerce.Controls;
using commerce.Infrastructure.IoC;
using commerce.Util;
using commerce.Services;
using commerce.Services.Platform.Device;
using commerce.ViewModels.Relatorios.Internos;
using commerce.ViewModels.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using commerce.Resources;
using commerce.Common;

namespace commerce.Pages.Sistema
{
    public partial class ConfigPage : ContentPage
    {
        /// <summary>
        /// Read in the constructor and written back in OnDisappearing, so the stored value is
        /// carried through the page.
        /// </summary>
        string Tema;

        public ConfigPage()
        {
            InitializeComponent();

            TextToSpeechCell.On = UserConfig.Instance.getBoolean("TextToSpeech");
            
            USUARIOTextCell.Text = UserConfig.Instance.getString(aka.bje.ED());
            SENHATextCell.Text = UserConfig.Instance.getString(aka.bje.Ed());
            SERVIDORTextCell.Text = UserConfig.Instance.getString(aka.bje.EE());
            PORTATextCell.Text = UserConfig.Instance.getString(aka.bje.Ee());
            PATHTextCell.Text = UserConfig.Instance.getString(aka.bje.EF());
            DBTextCell.Text = UserConfig.Instance.getString(aka.bje.Ef());
            Tema = UserConfig.Instance.getString(aka.bje.EG());
        }

        public void TextToSpeechOnChanged(object sender, EventArgs e)
        {
            // Stores the strings "SIM" or "NAO" rather than a bool; the constructor reads the same
            // key back through getBoolean.
            UserConfig.Instance.setParam("TextToSpeech", TextToSpeechCell.On?"SIM":"NAO");
        }

        public async void CreateError_OnTapped(object sender, EventArgs e)
        {
            await DisplayAlert(AppResources.Atencao, AppResources.HockeyAppError, AppResources.sim, AppResources.nao);    
        }

        public async void BackupDatabase_Clicked(object sender, EventArgs e)
        {
            using (UserDialogs.Instance.Loading(AppResources.AguardeElipsis))
            {
                await global::A.Backup.Executar();
            }
        }

        public async void LIMPARDADOSButton_Clicked(object sender, EventArgs e)
        {
            var bChoice = await DisplayAlert(AppResources.Atencao, AppResources.LimparDadosAviso, AppResources.sim, AppResources.nao);
            if (bChoice)
            {
                using (var dlg = UserDialogs.Instance.Progress(AppResources.AguardeElipsis))
                {
                    // The wait loop and the drop run off the UI thread; progress reaches the user
                    // only through dlg.
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        // Read before DropDatabase and written back after it, so these three
                        // settings survive the wipe.
                        var u = UserConfig.Instance.getString(aka.bje.ED());
                        var p = UserConfig.Instance.getString(aka.bje.Ed());
                        var host = UserConfig.Instance.getString(aka.bje.EE());
                        DataSync.Instance.Cancel();
                        FileSync.Instance.Cancel();
                        // Polls once a second until DataSync reports it has stopped, so the drop
                        // does not run while a sync is still writing; FileSync is cancelled but
                        // not polled.
                        while (DataSync.Instance.IsRunning)
                        {
                            await System.Threading.Tasks.Task.Delay(1000);
                        }

                        // Each progress value reported by the drop is forwarded to the dialog's
                        // PercentComplete.
                        await Database.DropDatabase(i => dlg.PercentComplete = i);
                        UserConfig.Instance.setParam(aka.bje.ED(), u);
                        UserConfig.Instance.setParam(aka.bje.Ed(), p);
                        UserConfig.Instance.setParam(aka.bje.EE(), host);
                    });
                }
            }
        }

        public void Store_tapped(object sender, EventArgs e)
        {
            Resolver.Resolve<IDevice>().OpenStoreAsync();
        }

        public void Logs_tapped(object sender, EventArgs e)
        {
            DependencyService.Get<INavigationService>().PushAsync(PageName.RelatorioDataGrid, new RelLog(), true);
        }

        protected override void OnDisappearing()
        {
            try
            {
                // If any write throws, the remaining writes are skipped and the exception is
                // swallowed, so base.OnDisappearing still runs.
                UserConfig.Instance?.setParam(aka.bje.ED(), USUARIOTextCell.Text);
                UserConfig.Instance?.setParam(aka.bje.Ed(), SENHATextCell.Text);
                UserConfig.Instance?.setParam(aka.bje.EE(), SERVIDORTextCell.Text);
                UserConfig.Instance?.setParam(aka.bje.Ee(), PORTATextCell.Text);
                UserConfig.Instance?.setParam(aka.bje.EF(), PATHTextCell.Text);
                UserConfig.Instance?.setParam(aka.bje.Ef(), DBTextCell.Text);
                UserConfig.Instance?.setParam(aka.bje.EG(), Tema);
            }
            catch (Exception) { } 
			
            base.OnDisappearing();
        }
        
        async void DatabaseCheckIntegrity_OnTapped(object sender, EventArgs e)
        {
            // SQLite's integrity_check returns the single row "ok" when it finds no problems;
            // ExecuteScalar takes the first column of the first row.
            var result = await Database.GetAsyncConnection().ExecuteScalarAsync<string>("PRAGMA integrity_check");
            await DisplayAlert(AppResources.Atencao, result, AppResources.Ok);
        }
    }
}
