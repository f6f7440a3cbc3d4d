/*
 * Runs a staged data exchange with the server on a background task, then imports the data package
 * that the exchange leaves on disk. Sync calls one SyncClient method per stage, in a fixed order.
 * After each stage it reports progress through UpdateProgress and checks IsCancelling. A failed
 * stage, an exception or a cancel bumps the server-alert counter, writes H0RICO_ZERORICO to the
 * sync flag in AppConfig, turns the screen idle timer back on and returns. ProcessDataAsync
 * streams a gzip JSON file into Database table by table, deletes the file and refreshes the order
 * lists and DataCache. The flags, the Last* values and _cancel are shared by Sync, Cancel,
 * UpdateUI and the import.
 */
using commerce.Models;
using commerce.Models.Sistema;
using commerce.Services.Platform.Compression;
using commerce.Services.Platform.Device;
using commerce.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nextdata.Extensions.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using commerce.Infrastructure.IoC;
using Microsoft.AppCenter.Analytics;

namespace commerce.Services
{
    /// <summary>
    /// Holds the state of the sync that is running. Most callers reach it through Instance, but the
    /// public constructor can still create separate objects, and each one keeps its own flags and
    /// token.
    /// </summary>
    public class DataSync
    {
        /// <summary>
        /// Sync replaces this source each time it starts, so a token cancelled by an earlier Cancel
        /// does not abort the next run. Cancel always signals whichever source is current.
        /// </summary>
        CancellationTokenSource _cancel { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// The step, progress and result last reported. UpdateProgress compares against them to
        /// drop repeated reports, and UpdateUI replays them.
        /// </summary>
        public string LastStep { get; private set; }
        public int LastProgress { get; private set; }
        public string LastResult { get; private set; }

        /// <summary>
        /// Sync sets this before it starts the background task and clears it on each handled exit.
        /// While it is true, further Sync calls are ignored.
        /// </summary>
        public bool IsRunning { get; private set; } = false;
        /// <summary>
        /// Set by Cancel and polled by Sync between stages. Sync resets it to false at start, so a
        /// Cancel made before Sync starts has no effect on that run.
        /// </summary>
        public bool IsCancelling { get; private set; } = false;
        /// <summary>
        /// True from the moment ProcessDataAsync is called until the import finds no file, fails,
        /// or finishes.
        /// </summary>
        public bool IsProcessingData { get; private set; } = false;

        private static DataSync _instance = null;
        private static readonly object _locker = new object();
        /// <summary>
        /// Creates the shared instance lazily, under a lock, on first access.
        /// </summary>
        public static DataSync Instance { get { lock (_locker) { if (_instance == null) { _instance = new DataSync(); } return _instance; } } }

        public DataSync()
        {
            
        }

        /// <summary>
        /// Carries percent-style progress from 0 to 100 together with a step label and a result
        /// text. Because of the empty default handler the event always has at least one subscriber.
        /// </summary>
        public event EventHandler<DataSyncProgressEventArgs> ProgressUpdated = (sender, e) => { };

        /// <summary>
        /// Raised while the package is read. It carries the fraction of the compressed file read so
        /// far, from 0 to 1, and the name of the current table.
        /// </summary>
        public event EventHandler<DataSyncProgressEventArgs> ProgressDataProcessed = (sender, e) => { };

        /// <summary>
        /// Event payload shared by both progress events. Cancel is worked out from the result text,
        /// so a subscriber can tell that the reported outcome is a failure.
        /// </summary>
        public class DataSyncProgressEventArgs : EventArgs
        {
            public double Progress { get; private set; }
            public string Result { get; private set; }
            public string Step { get; private set; }
            public bool Cancel { get; set; } = false;

            public DataSyncProgressEventArgs(double progress, string step, string result)
            {
                Progress = progress;
                Result = result;
                Step = step;

                // Only the result text is lowercased before the prefix test, so a match depends on
                // how the constant's own text is written. A null result throws here.
                Cancel = result.ToLower().StartsWith(Dicionario.FALHA_OPERACAO);
            }
        }

        /// <summary>
        /// Starts a sync and returns at once. The stages run on a thread-pool task, and their
        /// outcome is seen only through the events, the Last* values and IsRunning.
        /// </summary>
        public void Sync()
        {
            if (IsRunning)
            {
                return;
            }

            // Marks the sync as active in persistent config. The handled exit paths below write
            // H0RICO_ZERORICO back to this key.
            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.SYNC_ATIVO;

            IsRunning = true;
            IsCancelling = false;
            LastStep = Dicionario.VAZIO;
            LastProgress = 0;
            LastResult = Dicionario.VAZIO;
            // Fresh token source for this run; see the field above.
            _cancel = new CancellationTokenSource();

            // Resolved on the calling thread, before the work moves to the thread pool, and
            // captured by the task.
            var device = Resolver.Resolve<IDevice>();

            Task.Run(async () =>
            {
                // Stops any file transfer before the data stages begin. The end of this task
                // starts file downloads again if none is running.
                FileSync.Instance.Cancel();

                UpdateProgress(0, Dicionario.SINCRONIZANDO, Dicionario.DADOS_ENVIADOS);

                var display = device.Display;
                // Keeps the screen awake for the whole sync. Each handled exit below turns the
                // idle timer back on.
                display.DisableScreenIdleTimer();

                // The using block disposes the client on the normal path and on each early return
                // inside it.
                using (var client = new global::A.SyncClient())
                {
                    // test conexao com o servidor
                    try
                    {
                        // First stage: reach the server and read its time. A null date is treated
                        // like an exception, as a server failure.
                        var serverDate = await client.GetServerTimeAsync(_cancel.Token);

                        if (!serverDate.HasValue)
                        {
                            // Reads the stored alert counter, adds one and saves it as text, so a
                            // stored 2 becomes "3". The same pattern runs on every failure and
                            // cancel exit. The normal end of the task resets the key.
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, "Conexão", Dicionario.FALHA_OPERACAO_SERVIDOR);
                            display.EnableScreenIdleTimer();

                            return;
                        }

                        // Logs the server time converted to UTC.
                        Log.AppendLog(String.Format(Dicionario.DATA_SERVIDOR, serverDate.Value.ToUniversalTime()), Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 141);
                    }
                    catch (Exception ex)
                    {
                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 146);

                        IsRunning = false;
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, "Conexão", Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    // Progress then moves through 1, 3, 5, 10, 20, 21, 30 and 60 as the stages
                    // succeed, and the import moves it from 60 toward 100.
                    UpdateProgress(1, "Conexão", Dicionario.DADOS_ENVIADOS);

                    // sync estoque
                    if (IsCancelling)
                    {
                        // Cancellation is polled here between stages and is also passed to most
                        // calls as a token. If a call honours the token, a cancel during that call
                        // ends in its catch with a failure result, not with the cancelling
                        // message.
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, "Conexão", Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    bool result = false;
                    try
                    {
                        // The company credentials come from UserConfig, which is separate from
                        // AppConfig.
                        var cnpj = UserConfig.Instance.getString(Constante.CONFIG_COMPANY_CNPJ);
                        var login = UserConfig.Instance.getString(Constante.CONFIG_COMPANY_USERNAME);
                        var senha = UserConfig.Instance.getString(Constante.CONFIG_COMPANY_PASSWORD);

                        // A false result is a rejected login and stops the sync. The literal 1L is
                        // passed as is.
                        result = await client.AuthenticateAsync(login, senha, cnpj, 1L, _cancel.Token);

                        // Logs the authentication result before it is checked, so failed attempts
                        // are logged too.
                        Log.AppendLog(String.Format(Dicionario.STATUS_ESTOQUE_OPERACAO, result), Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 177);

                        if (!result)
                        {
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.ESTOQUE, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 193);

                        UpdateProgress(0, Dicionario.ESTOQUE, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    UpdateProgress(3, Dicionario.ESTOQUE, Dicionario.DADOS_ENVIADOS);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.ESTOQUE, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    try {
                        // Sends the resolved device object to the server. A false result or an
                        // exception ends the sync.
                        var resultProducts = await client.SendHardwareInfoAsync(device, _cancel.Token);

                        if (!resultProducts)
                        {
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.PRODUTOS, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            return;
                        }
                    } catch (Exception ex) {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 231);

                        UpdateProgress(0, Dicionario.PRODUTOS, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    UpdateProgress(5, Dicionario.PRODUTOS, Dicionario.DADOS_ENVIADOS);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.PRODUTOS, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    // Declared outside the try so the upload stage below can use the stream.
                    MemoryStream buffer = null;
                    try {
                        // This stage has no success flag: only an exception counts as a failure.
                        buffer = await client.PrepareUploadDataAsync(_cancel.Token);
                    } catch (Exception ex) {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 260);

                        UpdateProgress(0, Dicionario.BAIXANDO, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.BAIXANDO, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    try
                    {
                        // Database connections are closed only when the upload succeeds. A false
                        // result ends the sync without closing them.
                        var resultImport = await client.UploadDataAsync(buffer, _cancel.Token);

                        if (resultImport)
                        {
                            Database.CloseConnections();
                        } else
                        {
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.IMPORTANDO, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 299);
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;

                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();
                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.IMPORTANDO, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    // Reached only after a successful upload. The early returns above leave the
                    // stream to the garbage collector.
                    buffer.Dispose();
                    buffer = null;

                    UpdateProgress(10, Dicionario.IMPORTANDO, Dicionario.DADOS_ENVIADOS);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.IMPORTANDO, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    try
                    {
                        // This call is given CancellationToken.None, so Cancel cannot interrupt
                        // it. A cancel requested meanwhile is noticed only by the IsCancelling
                        // check that follows.
                        var resultConfirm = await client.ConfirmUploadAsync(CancellationToken.None);

                        if (!resultConfirm)
                        {
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.CONFIRMANDO, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 339);
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;

                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();
                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.CONFIRMANDO, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    UpdateProgress(20, Dicionario.CONFIRMANDO, Dicionario.DADOS_ENVIADOS);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.CONFIRMANDO, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    try
                    {
                        // Times the wait so that a false result can be reported with its duration.
                        // The exception path sends no analytics.
                        var stopwatch = new Stopwatch();
                        stopwatch.Start();

                        var resultReports = await client.WaitUntilReadyAsync(_cancel.Token);

                        Log.AppendLog(String.Format(Dicionario.STATUS_RELATORIOS_OPERACAO, resultReports), Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 366);

                        if (!resultReports)
                        {
                            stopwatch.Stop();

                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.RELATORIOS, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            // Sends the company CNPJ and the elapsed seconds as text, for example
                            // "12.5" for twelve and a half seconds.
                            Analytics.TrackEvent(Constante.EVENTO_FALHA_RELATORIOS, new Dictionary<string, string>
                            {
                                { Constante.ANALYTICS_CNPJ, UserConfig.Instance.getString(Constante.CONFIG_COMPANY_CNPJ) },
                                { Constante.ANALYTICS_TEMPO, stopwatch.Elapsed.TotalSeconds.ToString() }
                            });

                            return;
                        }

                        stopwatch.Stop();
                    }
                    catch (Exception ex)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;

                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();
                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.RELATORIOS, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 395);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    UpdateProgress(21, Dicionario.RELATORIOS, Dicionario.DADOS_ENVIADOS);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.RELATORIOS, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    try
                    {
                        // A false result or an exception ends the sync with the PUSH_RECEIVED step
                        // label.
                        var resultGps = await client.DownloadDataAsync(_cancel.Token);

                        if (!resultGps)
                        {
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.PUSH_RECEIVED, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;

                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();
                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 432);

                        UpdateProgress(0, Dicionario.PUSH_RECEIVED, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    // From this stage on the result text is empty instead of DADOS_ENVIADOS.
                    UpdateProgress(30, Dicionario.PUSH_RECEIVED, Dicionario.VAZIO);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.PUSH_RECEIVED, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    /**
                     * sequencia de pagamentos pendente no smartpos android
                     */
                    try
                    {
                        // This bare catch ends the sync like the others but does not log the
                        // exception.
                        var resultPayments = await client.ConfirmDownloadAsync(_cancel.Token);

                        if (!resultPayments)
                        {
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.PAGAMENTOS, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            return;
                        }
                    } catch
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.PAGAMENTOS, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    // The next stage also reports 60. UpdateProgress still raises an event for it
                    // because the step label differs.
                    UpdateProgress(60, Dicionario.PAGAMENTOS, Dicionario.VAZIO);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.PAGAMENTOS, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    try
                    {
                        // A false result or an exception ends the sync with the PERFIL step label.
                        var resultProfile = await client.PingAsync(_cancel.Token);

                        if (!resultProfile)
                        {
                            var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                            AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                            IsRunning = false;
                            AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                            UpdateProgress(0, Dicionario.PERFIL, Dicionario.FALHA_OPERACAO_SERVIDOR);

                            display.EnableScreenIdleTimer();

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;

                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();
                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 505);

                        UpdateProgress(0, Dicionario.PERFIL, Dicionario.FALHA_OPERACAO_SERVIDOR);

                        display.EnableScreenIdleTimer();

                        return;
                    }

                    UpdateProgress(60, Dicionario.PERFIL, Dicionario.VAZIO);

                    if (IsCancelling)
                    {
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.PERFIL, Dicionario.CANCELANDO_OPERACAO);

                        display.EnableScreenIdleTimer();
                        return;
                    }

                    // Exceptions here are swallowed and no token is passed, so this call neither
                    // stops the sync nor can be cancelled.
                    try
                    {
                        // envia evento para o smartpos de alteração de funções do sistema (module smart)
                        await client.CheckAuthenticationAsync();

                    } catch
                    {

                    }

                    try
                    {
                        // Imports the downloaded package, moving progress from 60 to 100. If no
                        // package file exists, the import returns false unnoticed and no 100 is
                        // reported.
                        await ProcessDataAsync();
                    }
                    catch (Exception)
                    {
                        // No return here: the cleanup below still runs, and the alert key written
                        // here is then overwritten by the reset after the using block.
                        var key = AppConfig.Instance.getInt(Constante.CONFIG_ALERTA_SERVIDOR) + 1;
                        AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = key.ToString();

                        IsRunning = false;
                        AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                        UpdateProgress(0, Dicionario.PROCESSANDO_DADOS, Dicionario.FALHA_OPERACAO_SERVIDOR);
                    }

                    /**
                     * clear unsued expensive objects
                     */
                    App.Current.ClearResources();

                    // Forces a collection after the import, alongside the resource clearing above.
                    GC.Collect();

                    // Turns the idle timer back on for the paths that reach the end of the block.
                    display.EnableScreenIdleTimer();

                    display = null;
                    buffer = null;
                } // end using

                // Reached after a completed run and after an import failure. Both alert and sync
                // keys go back to H0RICO_ZERORICO.
                IsRunning = false;
                AppConfig.Instance[Constante.CONFIG_ALERTA_SERVIDOR] = Static.H0RICO_ZERORICO;
                AppConfig.Instance[Constante.CONFIG_ID_SYNC] = Static.H0RICO_ZERORICO;

                // Restarts file downloads, stopped when this run began, without awaiting them.
                if (!FileSync.Instance.IsRunning)
                {
                    FileSync.Instance.DownloadAllFilesAsync().Forget();
                }
            });
        }

        /// <summary>
        /// Sets the polled flag and signals the token, so a stage either stops at its next
        /// IsCancelling check or, if the client honours the token, fails in its catch.
        /// </summary>
        public void Cancel()
        {
            IsCancelling = true;

            _cancel.Cancel();
        }

        /// <summary>
        /// Replays the last reported state to subscribers, only while a sync is running. A screen
        /// opened mid-sync can use this to catch up.
        /// </summary>
        public void UpdateUI()
        {
            if (ProgressUpdated != null && IsRunning)
            {
                ProgressUpdated(null, new DataSyncProgressEventArgs(LastProgress, LastStep, LastResult));
            }
        }

        /// <summary>
        /// At startup: imports the package an earlier sync downloaded but did not process.
        /// </summary>
        public Task Initialize() => ProcessDataAsync();

        /// <summary>
        /// Sets IsProcessingData before handing off to the thread pool, so callers see the flag at
        /// once, even before the import starts.
        /// </summary>
        internal Task<bool> ProcessDataAsync()
        {
            IsProcessingData = true;
            return Task.Run(() => ProcessPendingDataAsync());
        }

        /// <summary>
        /// Raises ProgressUpdated only when at least one of the three values changed. Two calls
        /// with (60, PAGAMENTOS, VAZIO) give one event. The event is raised on the calling thread,
        /// a pool thread during Sync, with a null sender.
        /// </summary>
        private void UpdateProgress(int progress, string step, string result)
        {
            if (LastProgress != progress || LastStep != step || LastResult != result)
            {
                LastProgress = progress;
                LastStep = step;
                LastResult = result;

                if (ProgressUpdated != null)
                {
                    ProgressUpdated(null, new DataSyncProgressEventArgs(progress, step, result));
                }
            }
        }

        /// <summary>
        /// Does its work without awaiting, so it runs to the end on the thread that
        /// ProcessDataAsync started. It returns false when no package exists and true after a full
        /// pass.
        /// </summary>
        private async Task<bool> ProcessPendingDataAsync()
        {
            // The package lives in a data folder under the user's documents folder. The folder is
            // created if it is missing.
            var data = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var diretorio = Path.Combine(data, Constante.ARQUIVOS_DIRETORIO_DADOS);

            if (!Directory.Exists(diretorio))
            {
                Directory.CreateDirectory(diretorio);
            }

            var file = Path.Combine(diretorio, Constante.ARQUIVO_BD_TEMP);

            // No package: nothing is imported or reported, and the flag is cleared.
            if (!File.Exists(file))
            {
                IsProcessingData = false;
                return false;
            }

            // Separates a failure inside a table import, which keeps the file, from any other read
            // failure, which deletes it.
            bool importFailed = false;
            try
            {
            // Read chain: the compressed file stream, the gzip wrapper, the text reader, then the
            // JSON token reader. Progress is measured on the compressed file stream.
            using (var fs = File.OpenRead(file))
            using (var gs = Resolver.Resolve<IGZipStream>().create(fs, false))
            {
                var serializer = new JsonSerializer();

                using (var sr = new StreamReader(gs))
                using (var reader = new JsonTextReader(sr))
                {
                    // Allows several top-level JSON values one after another in the same stream.
                    reader.SupportMultipleContent = true;
                    // Name of the table most recently read. It is passed to importaTabela and
                    // reported in the progress events.
                    string cached = Dicionario.VAZIO;

                    while (reader.Read())
                    {
                        // Stops reading if the database is no longer loaded. The loop then ends
                        // normally, so the file is still deleted and 100 is reported.
                        if (Database.IsLoaded == false)
                        {
                            break;
                        }

                        // Each block is expected to hold the table name before its data. A data
                        // property read before any table name is imported under the empty name.
                        if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == Constante.JSON_SYNC_TABLE)
                        {
                            // Moves from the property name to its string value.
                            reader.Read();

                            cached = serializer.Deserialize<string>(reader);
                        } else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == Constante.JSON_SYNC_DATA)
                        {
                            // Moves to the start of the data value, which importaTabela reads from
                            // the same reader.
                            reader.Read();

                            try
                            {
                                // A failing table is logged and stops the loop. The package
                                // file is kept so it can be imported again later.
                                Database.importaTabela(cached, reader);

                                // Maps bytes read onto 60 to 100 with long integer arithmetic. For
                                // example, 500,000 of 1,000,000 bytes gives 40*500000/1000000 =
                                // 20, so 80. Buffered reading can make the stream position run
                                // ahead of the parsed position.
                                UpdateProgress((int)(60 + 40 * fs.Position / fs.Length), Dicionario.PROCESSANDO_MOVIMENTACOES, Dicionario.VAZIO);
                            }
                            catch (Exception ex)
                            {
                                // Flags the failure so the outer catch keeps the file, then
                                // rethrows to end the import.
                                importFailed = true;
                                Log.AppendError(ex, Constante.CONFIG_LOG_PADRAO, Constante.LOG_DATASYNC, 837);
                                throw;
                            }
                        }

                        // Raised after every token read, not once per table. Exceptions thrown by
                        // handlers are ignored, so a faulty subscriber cannot stop the import.
                        try
                        {
                            if (ProgressDataProcessed != null)
                            {
                                // The cast to double comes first, so the division is not integer:
                                // 250,000 of 1,000,000 bytes gives 0.25.
                                ProgressDataProcessed(this, new DataSyncProgressEventArgs((double)fs.Position / fs.Length, cached, Dicionario.VAZIO));
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
            }
            catch
            {
                // Catches any failure in the read. The file is deleted unless a table import
                // failed, and the exception is rethrown to ProcessDataAsync's task and on to
                // Sync's catch.
                IsProcessingData = false;
                if (!importFailed)
                {
                    File.Delete(file);
                }
                throw;
            }

            // A completed pass removes the package so it is not imported again.
            File.Delete(file);

            GC.Collect();

            // The orders the package brought reach the main menu's order lists.
            ViewModels.NotificacaoPedidos.Notificar();

            // The only place that reports 100. After it, the Last* values hold the finished state.
            UpdateProgress(100, Dicionario.SINCRONIZADO, Dicionario.SINCRONIZADO);

            if (Database.IsLoaded)
            {
                // Reloads the cache only if the database is still loaded, which also covers the
                // early stop above.
                DataCache.Reload();
            }

            IsProcessingData = false;

            return true;
        }
    }
}
