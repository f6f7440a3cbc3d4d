/*
 * Drives the synchronization screen: commands start or cancel data sync and photo download and
 * open the network status page, while progress events from the shared DataSync and FileSync
 * singletons become bindable progress values, running flags and a result image. The constructor
 * subscribes to both events, copies the current running state, asks DataSync to refresh the UI and
 * starts a data sync when nothing is running. OnPopped and the finalizer remove the same handlers.
 * The sync, cancel and photo commands run only when AcquireTapLock succeeds, and they release the
 * lock after their work.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using aka;
using commerce.Infrastructure;
using commerce.Infrastructure.Mvvm;
using commerce.Resources;
using commerce.Services;
using Xamarin.Forms;
using commerce.Terminal;
using commerce.Common;

namespace commerce.ViewModels.Sistema {

    public class Sincronismo : Base
    {
        private readonly ICommand _sincronizarCommand;
        private readonly ICommand _cancelarSincronizacaoCommand;
        private readonly ICommand _downloadPhotosCommand;
        private readonly ICommand _cancelPhotosDowloadCommand;
        private readonly ICommand _TestarConexoesDeRedeCommand;

        /// <summary>
        /// Seeded directly in the constructor without change notification; afterwards only the
        /// event handlers update them, through the notifying properties.
        /// </summary>
        private bool _isDataSyncRunning;
        private bool _isFileSyncRunning;

        private double _fileSyncProgress;
        private double _dataSyncProgress;

        private ImageSource _dataSyncImage;
        private bool _dataSyncImageIsVisible;

        
        public Sincronismo()
        {
            _sincronizarCommand = new Command((object obj) => Sincronizar(obj));
            _cancelarSincronizacaoCommand = new Command(OnCancelar);
            _downloadPhotosCommand = new Command(OnDownloadPhotos);
            _cancelPhotosDowloadCommand = new Command(OnCancelPhotosDownload);
            _TestarConexoesDeRedeCommand = new Command(OnTestarConexoes);

            // Handlers are attached before UpdateUI and Sync are called, so progress raised from
            // here on, including by the Sync started below, reaches this instance. FileDownloaded
            // is subscribed on the FileSync type, not on its Instance.
            DataSync.Instance.ProgressUpdated += OnDataSyncProgressUpdated;
            FileSync.FileDownloaded += OnFileDownloaded;

            _isDataSyncRunning = DataSync.Instance.IsRunning;
            _isFileSyncRunning = FileSync.Instance.IsRunning;

            DataSync.Instance.UpdateUI();

            // Opening the screen starts a data sync automatically, but only when neither data nor
            // file sync is already running.
            if (!DataSync.Instance.IsRunning && !FileSync.Instance.IsRunning)
            {
                DataSync.Instance.Sync();
            }
        }

        #region Commands
        
        public ICommand SincronizarCommand { get { return _sincronizarCommand; } }
        private void Sincronizar(object obj)
        {
            // The tap lock drops repeated taps while a command is in progress; Sync is called
            // without awaiting, so the lock is released as soon as the call returns.
            if (AcquireTapLock())
            {
                DataSync.Instance.Sync();
                ReleaseTapLock();
            }
        }

        public ICommand CancelarCommand { get { return _cancelarSincronizacaoCommand; } }
        private async void OnCancelar(object obj)
        {
            if (AcquireTapLock())
            {
                // The terminal parameter, read with a default of false, decides whether cancelling
                // is gated; when it is false the sync is cancelled at once.
                var rest = TerminalParams.Instance.getBoolean(bje.aAQ(), false);

                if (rest)
                {
                    // When verificaLiberacaoDiaria(4) returns true the cancel goes ahead;
                    // otherwise the result of A() decides between cancelling and showing an alert.
                    var testeLiberacao = await commerce.Util.Util.verificaLiberacaoDiaria(4);
                    if (!testeLiberacao)
                    {
                        var eCancel = await commerce.Util.Util.A();
                        if (!eCancel)
                        {
                            var message = new AlertConfig
                            {
                                OkText = AppResources.Ok,
                                Message = bje.ahM(),
                                OnAction = () => { }
                            };

                            // The lock is released only after the alert is dismissed, so further
                            // taps are ignored while it is open.
                            await UserDialogs.Instance.AlertAsync(message.Message, message.Title, message.OkText);
                            ReleaseTapLock();
                        }
                        else
                        {
                            DataSync.Instance.Cancel();
                            ReleaseTapLock();
                        }
                    }
                    else
                    {
                        DataSync.Instance.Cancel();
                        ReleaseTapLock();
                    }
                }
                else
                {
                    DataSync.Instance.Cancel();
                    ReleaseTapLock();
                }
            }
        }

        public ICommand SincronizarFotosCommand { get { return _downloadPhotosCommand; } }
        private void OnDownloadPhotos(object obj)
        {
            if (AcquireTapLock())
            {
                FileSync.Instance.DownloadAllFiles();
                ReleaseTapLock();
            }
        }

        public ICommand CancelarFotosCommand { get { return _cancelPhotosDowloadCommand; } }
        private void OnCancelPhotosDownload(object obj)
        {
            if (AcquireTapLock())
            {
                FileSync.Instance.Cancel();
                ReleaseTapLock();
            }
        }

        public ICommand ConexoesDeRedeCommand { get { return _TestarConexoesDeRedeCommand; } }
        private void OnTestarConexoes(object obj)
        {
            // Opens the network status page with a fresh SincronismoSituacaoRede view model; no
            // tap lock is taken here.
            a().PushAsync(PageName.SincronismoSituacaoRedePage, new SincronismoSituacaoRede(), true);
        }

        #endregion

        /// <summary>
        /// Removes both handlers when the page is popped so the singletons stop updating this view
        /// model.
        /// </summary>
        internal override void OnPopped(object sender, EventArgs e)
        {
            DataSync.Instance.ProgressUpdated -= OnDataSyncProgressUpdated;
            FileSync.FileDownloaded -= OnFileDownloaded;
        }

        ~Sincronismo()
        {
            DataSync.Instance.ProgressUpdated -= OnDataSyncProgressUpdated;
            FileSync.FileDownloaded -= OnFileDownloaded;
        }

        #region Properties

        public bool IsDataSyncRunning
        {
            get { return _isDataSyncRunning; }
            set { SetProperty(ref _isDataSyncRunning, value, bje.RX()); }
        }

        public bool IsFileSyncRunning
        {
            get { return _isFileSyncRunning; }
            set { SetProperty(ref _isFileSyncRunning, value, bje.Rx()); }
        }

        public double FileSyncProgress
        {
            get { return _fileSyncProgress; }
            set { SetProperty(ref _fileSyncProgress, value, bje.rc()); }
        }

        public double DataSyncProgress
        {
            get { return _dataSyncProgress; }
            set { SetProperty(ref _dataSyncProgress, value, bje.Rz()); }
        }

        public ImageSource DataSyncImage
        {
            get { return _dataSyncImage; }
            set { SetProperty(ref _dataSyncImage, value, bje.RY()); }
        }

        public bool DataSyncImageIsVisible
        {
            get { return _dataSyncImageIsVisible; }
            set { SetProperty(ref _dataSyncImageIsVisible, value, bje.Ry()); }
        }
        #endregion

        #region Event handler

        /// <summary>
        /// Progress is copied only while the file sync is not cancelled, so a cancelled download
        /// keeps its last value; the running flag is refreshed on every event.
        /// </summary>
        private void OnFileDownloaded(object sender, FileSync.FileSyncProgressEventArgs e)
        {
            if (!FileSync.Instance.IsCancel)
            {
                FileSyncProgress = e.Progress;
            }

            IsFileSyncRunning = FileSync.Instance.IsRunning;
        }

        private void OnDataSyncProgressUpdated(object sender, DataSync.DataSyncProgressEventArgs e)
        {
            // Scales the percentage to a fraction, e.g. a Progress of 45 becomes 0.45.
            DataSyncProgress = e.Progress / 100d;

            // Three result values or the cancel flag end the run: the running flag clears and an
            // image is shown, one image for the bje.pz() result and the other for the rest. Any
            // other event hides the image and marks the sync as running.
            if (e.Result == bje.pz() || e.Result == bje.aCM() || e.Result == bje.aCO() || e.Cancel)
            {
                IsDataSyncRunning = false;
                if (e.Result == bje.pz())
                {
                    DataSyncImage = ImageSource.FromFile(bje.adX());
                    DataSyncImageIsVisible = true;
                }
                else
                {
                    DataSyncImage = ImageSource.FromFile(bje.adx());
                    DataSyncImageIsVisible = true;
                }
                
            }
            else
            {
                DataSyncImageIsVisible = false;
                IsDataSyncRunning = true;
            }
        }
        #endregion
    }
}
