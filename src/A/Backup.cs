/*
 * Uploads gzip-compressed database backups to a remote service. Executar stops both sync services,
 * reads the backup credentials from user settings, and calls SendBackup for one database name and,
 * one minute later, for a second one, showing each returned message in an alert. SendBackup asks
 * IBackupData for a backup file path, compresses that file in memory, posts it as a JSON
 * BackupFile, and turns the outcome into a message for the user.
 */
namespace A
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using commerce;
    using commerce.Services;
    using commerce.Services.Backup;
    using commerce.Services.Platform.Backup;
    using commerce.Services.Platform.Compression;
    using commerce.Services.Platform.Device;
    using commerce.Util;
    using Newtonsoft.Json;

    internal static class Backup
    {
        /// <summary>
        /// Returns at once with a task on the thread pool. Awaiting it finishes only after both
        /// uploads and the one-minute pause, unless the first upload yields no message.
        /// </summary>
        internal static Task Executar()
        {
            return Task.Run(async () =>
            {
                // Both sync services are cancelled before either database is backed up; nothing in
                // this method restarts them.
                DataSync.Instance.Cancel();

                FileSync.Instance.Cancel();

                // realDbName is uploaded second; dbName, read next, is uploaded first.
                var realDbName = akangjeogf.igikdgkffbcgga.appcollclgojkjitcgedccekadfai();

                string dbName = akangjeogf.igikdgkffbcgga.appcollclgojkjitcffd();
                string deviceId = commerce.Infrastructure.IoC.Resolver.Resolve<IDevice>().Id;
                // Each credential falls back to the same default value when its setting is null or
                // empty; the setting is read twice, once for the test and once for the value.
                string bckUserName = string.IsNullOrEmpty(commerce.Util.UserConfig.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitbfey())) ? akangjeogf.igikdgkffbcgga.appcollclgojkjitcgedccekadfba() : commerce.Util.UserConfig.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitbfey());
                string bckPassword = string.IsNullOrEmpty(commerce.Util.UserConfig.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitgaja())) ? akangjeogf.igikdgkffbcgga.appcollclgojkjitcgedccekadfba() : commerce.Util.UserConfig.Instance.getString(akangjeogf.igikdgkffbcgga.appcollclgojkjitgaja());
                var message = await SendBackup(dbName, deviceId, bckUserName, bckPassword);

                // A null or empty message from the first upload skips its alert and the second
                // upload entirely.
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }

                UserDialogs.Instance.Alert(message);

                // the second versin has a delay of 1 minute, just to let the priority to the invoker
                await Task.Delay(TimeSpan.FromMinutes(1));

                message = await SendBackup(realDbName, deviceId, bckUserName, bckPassword);

                // Only the second result is checked before its alert; the run ends either way.
                if (!string.IsNullOrEmpty(message))
                {
                    UserDialogs.Instance.Alert(message);
                }
            });
        }


        /// <summary>
        /// Returns a message for the user: a server error text inserted into a template, a fixed
        /// success text, or a fixed failure text after logging.
        /// </summary>
        static async Task<string> SendBackup(string dbName, string deviceId, string bckUserName, string bckPassword)
        {
            // Backup and compression run outside the try, so an exception from them escapes
            // SendBackup and faults the task returned by Executar.
            var filePath = commerce.Infrastructure.IoC.Resolver.Resolve<IBackupData>().BackupDatabase(dbName);

            var backupFile = new BackupFile
            {
                UserName = bckUserName,
                Password = bckPassword,
                DeviceId = deviceId
            };

            var outputMemory = new MemoryStream();
            using (Stream outStream = commerce.Infrastructure.IoC.Resolver.Resolve<IGZipStream>().create(ref outputMemory, true))
            using (var f = File.OpenRead(filePath))
                f.CopyTo(outStream);

            // Taken after both using blocks close, so the compression stream is disposed before
            // its bytes are read; MemoryStream.ToArray still works on a closed stream.
            backupFile.Data = outputMemory.ToArray();

            try
            {
                var httpClient = new HttpClient(new HttpClientHandler() { UseCookies = true });
                httpClient.BaseAddress = new Uri(akangjeogf.igikdgkffbcgga.appcollclgojkjitcacd());
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(akangjeogf.igikdgkffbcgga.appcollclgojkjitbaaeea()));

                // Json.NET writes the Data byte array as a base64 string inside the request body.
                var content = new StringContent(JsonConvert.SerializeObject(backupFile), Encoding.UTF8, akangjeogf.igikdgkffbcgga.appcollclgojkjitbaaeea());
                var responseMessage = await httpClient.PostAsync(akangjeogf.igikdgkffbcgga.appcollclgojkjitdffa(), content);

                // On a non-success status, the response body goes into a message template, so the
                // server's error text reaches the alert.
                if (!responseMessage.IsSuccessStatusCode)
                {
                    var returnMessage = await responseMessage.Content.ReadAsStringAsync();
                    return string.Format(akangjeogf.igikdgkffbcgga.appcollclgojkjitddbg(), returnMessage);
                }

                return akangjeogf.igikdgkffbcgga.appcollclgojkjitddga();
            }
            catch (Exception ex)
            {
                // Any exception during the HTTP exchange is logged and replaced by a fixed
                // message, so the caller gets a result instead of an exception.
                Log.AppendError(ex, akangjeogf.igikdgkffbcgga.appcollclgojkjitehbh(), akangjeogf.igikdgkffbcgga.appcollclgojkjitehbf(), 100);
                return akangjeogf.igikdgkffbcgga.appcollclgojkjitfajd();
            }
        }
    }
}
