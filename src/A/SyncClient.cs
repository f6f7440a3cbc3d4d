/*
 * Talks to a sync server over HTTP through one shared HttpClient. It first finds a reachable host
 * by probing every configured address in parallel, then fixes that host as the client's base
 * address. Next it authenticates with stored credentials plus two control values read from the
 * local SQLite database, and copies one response header into the default request headers. Later
 * calls upload gzip-compressed JSON of modified objects, download the server's data to a file,
 * fetch single files with thumbnails, report device details and exchange B2B orders. Only
 * GetServerTimeAsync, AuthenticateAsync and DownloadFileAsync run discovery, so the other requests
 * rely on one of them having set the base address first. Each request stores its status in
 * LastStatusCode, and a 401 reply clears IsAuthenticated.
 */
namespace A
{
    using commerce.DB;
    using commerce.Infrastructure;
    using commerce.Infrastructure.SQLite;
    using commerce.Models.Sistema;
    using commerce.Services.Messages;
    using commerce.Services.Platform.Compression;
    using commerce.Services.Platform.Device;
    using commerce.Util;
    using Nextdata.Extensions.Tasks;
    using Newtonsoft.Json;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Owns the HttpClient built in the constructor; Dispose releases it, and the instance cannot
    /// be used for requests afterwards.
    /// </summary>
    internal class SyncClient : IDisposable
    {
        public SyncClient()
        {
            // Automatic cookie handling is off, so values the server hands back are forwarded only
            // through the default header that AuthenticateAsync sets.
            this.client = new HttpClient(new HttpClientHandler
            {
                UseCookies = false
            })
            {
                // The eight-minute limit covers every request on this client, including reading
                // whole upload and download bodies, since the GetAsync calls here buffer the full
                // response before returning.
                Timeout = TimeSpan.FromMinutes(8.0)
            };
            // An empty handler is attached up front, so raising the event works even when no
            // caller has subscribed.
            this.DataDownloaded = (sender, args) => { };
            // Serialises the probes in ProbeServerAsync when they try to complete the shared
            // TaskCompletionSource.
            this.syncLock = new object();
        }

        /// <summary>
        /// Raised once per buffer read in SaveDownloadedStreamAsync, including the final read of
        /// zero bytes, so the last event reports the full total.
        /// </summary>
        public event EventHandler<ProgressEventArgs> DataDownloaded;

        /// <summary>
        /// The host-and-port string chosen by FindServerAsync; it is set only by EnsureServerAsync,
        /// together with the base address.
        /// </summary>
        public string ServerName
        {
            get
            {
                return this.serverName;
            }

            private set
            {
                this.serverName = value;
            }
        }

        /// <summary>
        /// Becomes true after a successful AuthenticateAsync and false whenever a request on this
        /// client gets a 401 reply; other failures leave it unchanged.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return this.isAuthenticated;
            }

            private set
            {
                this.isAuthenticated = value;
            }
        }

        /// <summary>
        /// Holds the status of the most recent response on the shared client, so a caller can tell,
        /// for example, a 401 from a 500 after a method returns false; server probes do not update
        /// it.
        /// </summary>
        public HttpStatusCode LastStatusCode
        {
            get
            {
                return this.lastStatusCode;
            }

            private set
            {
                this.lastStatusCode = value;
            }
        }

        public void Dispose()
        {
            this.client.Dispose();
        }

        /// <summary>
        /// Runs as the continuation of ReadAsStreamAsync. A faulted read is logged and dropped, a
        /// canceled one is ignored without a log, and a completed one is copied into a file in a
        /// folder under MyDocuments. The folder is created if needed, and File.Create truncates any
        /// earlier copy.
        /// </summary>
        private async Task SaveDownloadedStreamAsync(Task<Stream> t)
        {
            if (t.Status == TaskStatus.Faulted)
            {
                Log.AppendError(t.Exception, aka.bje.qE(), aka.bje.qC(), 404);
                return;
            }
            if (t.Status != TaskStatus.RanToCompletion)
            {
                return;
            }
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), aka.bje.pw());
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (FileStream output = File.Create(Path.Combine(folder, aka.bje.Qo())))
            {
                // Copies in 10240-byte chunks; with full reads a 25000-byte body reports progress
                // at 10240, 20480, 25000 and then 25000 again for the closing zero read.
                byte[] buffer = new byte[10240];
                int totalRead = 0;
                int read;
                do
                {
                    // The loop stops only on a zero-byte read, which marks the end of the stream.
                    read = await t.Result.ReadAsync(buffer, 0, buffer.Length);
                    if (read > 0)
                    {
                        output.Write(buffer, 0, read);
                        totalRead += read;
                    }
                    if (this.DataDownloaded != null)
                    {
                        this.DataDownloaded(this, new ProgressEventArgs(totalRead, t.Result.Length));
                    }
                }
                while (read != 0);
            }
        }

        /// <summary>
        /// Returns null when no server can be found or the reply is not a success; otherwise the
        /// body must be a JSON date string, which Json.NET parses into the returned value.
        /// </summary>
        internal async Task<DateTime?> GetServerTimeAsync(CancellationToken token)
        {
            if (await this.EnsureServerAsync(token) == aka.bje.G())
            {
                return null;
            }
            using (HttpResponseMessage response = await this.client.GetAsync(aka.bje.QQ(), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                DateTime value = JsonConvert.DeserializeObject<DateTime>(await response.Content.ReadAsStringAsync());
                return new DateTime?(value);
            }
        }

        /// <summary>
        /// Sends the credentials together with vparams, a JSON object that is serialised to a
        /// string and nested inside the outer JSON body. vparams carries the client id, two values
        /// taken from CONTROLINFO and the sync type. Returns false when no server is found or the
        /// reply is not a success, and in that case leaves IsAuthenticated as it was.
        /// </summary>
        internal async Task<bool> AuthenticateAsync(string username, string password, string clientId, long syncType, CancellationToken token)
        {
            if (await this.EnsureServerAsync(token) == aka.bje.G())
            {
                return false;
            }
            AuthenticateParam value = new AuthenticateParam();
            value.username = username;
            value.password = password;
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add(aka.bje.Qq(), clientId);
            // The database lock covers only the two lookups and is released before the network
            // call, so other database users are not blocked while waiting on the server.
            var db = Database.GetConnection(false);
            using (db.Lock(aka.bje.QR()))
            {
                CONTROLINFO controlinfo = ((SQLiteConnection)db).Find<CONTROLINFO>(aka.bje.bw());
                if (controlinfo != null)
                {
                    dictionary.Add(aka.bje.bw(), controlinfo.V_INTEGER);
                }
                else
                {
                    // A missing integer row is sent as 0, and a missing date row below as a fixed
                    // early date, so the server always receives both keys.
                    dictionary.Add(aka.bje.bw(), 0);
                }
                controlinfo = ((SQLiteConnection)db).Find<CONTROLINFO>(aka.bje.bx());
                if (controlinfo != null)
                {
                    dictionary.Add(aka.bje.bx(), controlinfo.V_DATETIME);
                }
                else
                {
                    dictionary.Add(aka.bje.bx(), new DateTime(1901, 1, 1));
                }
            }
            dictionary.Add(aka.bje.Qr(), syncType);
            value.vparams = JsonConvert.SerializeObject(dictionary);
            using (HttpResponseMessage response = await this.client.PostAsync(aka.bje.QS(), new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, aka.bje.Jg()), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    foreach (string header in response.Headers.GetValues(aka.bje.Qs()))
                    {
                        // A value such as name=value; attr=x splits into name, value, " attr" and
                        // x. Only the first two pieces are used, so a value that itself contains
                        // '=', ',' or ';' reaches the new header cut short.
                        string[] array = header.Split(new char[]
                        {
                            ';',
                            ',',
                            '='
                        }, StringSplitOptions.RemoveEmptyEntries);
                        if (array[0] == aka.bje.QT())
                        {
                            // Any earlier value is removed first, so calling this again on the same
                            // client replaces it.
                            this.client.DefaultRequestHeaders.Remove(aka.bje.Qt());
                            this.client.DefaultRequestHeaders.Add(aka.bje.Qt(), string.Format(aka.bje.QU(), array[0], array[1]));
                        }
                    }
                    // Only a success reply sets the flag. Headers whose first piece does not match
                    // are skipped, so success is reported even when no header was copied.
                    this.IsAuthenticated = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does not run discovery, so the base address must already be set. Only a success status
        /// counts, and IsAuthenticated is never changed here.
        /// </summary>
        internal async Task<bool> PingAsync(CancellationToken token)
        {
            using (HttpResponseMessage response = await this.client.GetAsync(aka.bje.Qu(), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the server whether it is ready, then polls a second endpoint every five seconds
        /// until the body equals the expected value. Returns true once it matches and false on
        /// cancellation or on any failed reply; a 401 also clears IsAuthenticated.
        /// </summary>
        internal async Task<bool> WaitUntilReadyAsync(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return false;
            }
            bool pending = false;
            using (HttpResponseMessage response = await this.client.GetAsync(aka.bje.QV(), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        this.IsAuthenticated = false;
                        return false;
                    }
                    return false;
                }
                // The raw body is compared as text, so any JSON quoting the server adds must
                // appear in the expected value as well.
                pending = await response.Content.ReadAsStringAsync() != aka.bje.dZ();
            }
            while (pending)
            {
                if (token.IsCancellationRequested)
                {
                    return false;
                }
                // The delay does not observe the token, so a cancellation can take up to five
                // seconds to be seen at the top of the next pass; the GET calls do receive the
                // token.
                await Task.Delay(5000);
                using (HttpResponseMessage response = await this.client.GetAsync(aka.bje.Qv(), token))
                {
                    this.LastStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            this.IsAuthenticated = false;
                            return false;
                        }
                        return false;
                    }
                    pending = await response.Content.ReadAsStringAsync() != aka.bje.dZ();
                }
            }
            return true;
        }

        /// <summary>
        /// Reports the device's maker, model, id, time-zone offset, firmware, platform, configured
        /// user name and this app's version. Figures the device cannot supply are sent as -1.
        /// Position is included only when App.Current has coordinates.
        /// </summary>
        internal async Task<bool> SendHardwareInfoAsync(IDevice device, CancellationToken token)
        {
            // The version reported below comes from the assembly that contains SyncClient.
            AssemblyName assemblyName = new AssemblyName(IntrospectionExtensions.GetTypeInfo(typeof(SyncClient)).Assembly.FullName);
            HardwareInfo hardwareInfo = new HardwareInfo
            {
                PALMDAYLIGHTAJUST = false,
                PALMDEVICEBRAND = device.Manufacturer,
                PALMDEVICEMODEL = device.HardwareVersion,
                PALMMEMHEAPFREE = -1L,
                PALMMEMHEAPSIZE = -1L,
                PALMMEMSDCARDFREE = -1L,
                PALMMEMSDCARDSIZE = -1L,
                PALMMEMSTORAGEFREE = device.TotalMemory,
                PALMMEMSTORAGESIZE = -1L,
                PALMPROCMODEL = aka.bje.G(),
                PALMSERIALNUMBER = device.Id,
                PALMTIMEZONE = device.TimeZoneOffset,
                PALMUSERNAME = UserConfig.Instance.getString(aka.bje.ED()),
                PALMVERSION = device.FirmwareVersion,
                PALMPLATFORM = Xamarin.Forms.Device.RuntimePlatform
            };
            hardwareInfo.INSTALLEDAPPS = new List<AppInfo>
            {
                new AppInfo
                {
                    Name = aka.bje.QW(),
                    Version = assemblyName.Version.ToString()
                }
            };
            // The permission status is checked when the report is sent, while the coordinates
            // themselves are the values already cached on App.Current.
            if (App.Current.Coords != null)
            {
                PermissionStatus permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                hardwareInfo.PALMPOSITION = new Position
                {
                    PermissionGranted = (permissionStatus == PermissionStatus.Granted),
                    Accuracy = App.Current.Coords.Accuracy,
                    Altitude = App.Current.Coords.Altitude,
                    AltitudeAccuracy = App.Current.Coords.AltitudeAccuracy,
                    Heading = App.Current.Coords.Heading,
                    Latitude = App.Current.Coords.Latitude,
                    Longitude = App.Current.Coords.Longitude,
                    Speed = App.Current.Coords.Speed,
                    Timestamp = App.Current.Coords.Timestamp
                };
            }
            using (HttpResponseMessage response = await this.client.PostAsync(aka.bje.Qw(), new StringContent(JsonConvert.SerializeObject(hardwareInfo), Encoding.UTF8, aka.bje.Jg()), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes no token, so only the client's eight-minute timeout limits this request.
        /// </summary>
        internal async Task<bool> CheckAuthenticationAsync()
        {
            using (HttpResponseMessage response = await this.client.GetAsync(aka.bje.QX()))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// StreamContent reads from the stream's current position, so the stream must be positioned
        /// at its start, as PrepareUploadDataAsync leaves it.
        /// </summary>
        internal async Task<bool> UploadDataAsync(MemoryStream dados, CancellationToken token)
        {
            using (HttpResponseMessage response = await this.client.PostAsync(aka.bje.Qx(), new StreamContent(dados), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on the thread pool: it exports the logs, serialises every modified object to UTF-8
        /// JSON and compresses it, so the database read and the gzip work stay off the caller's
        /// thread.
        /// </summary>
        internal Task<MemoryStream> PrepareUploadDataAsync(CancellationToken token)
        {
            return Task.Run(() =>
            {
                Log.ExportarLogs();
                string value = JsonConvert.SerializeObject(Database.GetModifiedObjects());
                MemoryStream source = new MemoryStream(Encoding.UTF8.GetBytes(value));
                MemoryStream compressed = new MemoryStream();
                // The compression stream is disposed at the end of this block, before the bytes
                // are copied out, so it has finished writing into compressed by then.
                using (Stream stream = commerce.Infrastructure.IoC.Resolver.Resolve<IGZipStream>().create(ref compressed, true))
                {
                    source.Position = 0L;
                    source.CopyTo(stream);
                }
                // After writing, compressed is positioned at its end; copying into a new
                // MemoryStream gives UploadDataAsync a stream that starts at position zero.
                return new MemoryStream(compressed.ToArray());
            });
        }

        internal async Task<bool> ConfirmUploadAsync(CancellationToken token)
        {
            // The confirmation is a POST with no body; only the status matters.
            using (HttpResponseMessage response = await this.client.PostAsync(aka.bje.QY(), null, token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// GetAsync buffers the whole body. SaveDownloadedStreamAsync then writes it to a file,
        /// Unwrap turns the nested task into the save task, and Wait blocks until saving ends. A
        /// read fault is only logged by the continuation, and true is still returned.
        /// </summary>
        internal async Task<bool> DownloadDataAsync(CancellationToken token)
        {
            using (HttpResponseMessage response = await this.client.GetAsync(aka.bje.Qy(), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    response.Content.ReadAsStreamAsync().ContinueWith(new Func<Task<Stream>, Task>(this.SaveDownloadedStreamAsync), token).Unwrap().Wait();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns NotFound when no server is found, OK after saving, or else the server's status.
        /// On a 401 it signs in again with the credentials in UserConfig and sync type 2, then
        /// retries once. These GETs do not take the token.
        /// </summary>
        internal async Task<HttpStatusCode> DownloadFileAsync(DownloadFile file, CancellationToken token)
        {
            if (await this.EnsureServerAsync(token) == aka.bje.G())
            {
                return HttpStatusCode.NotFound;
            }
            bool unauthorized = false;
            HttpStatusCode httpStatusCode = HttpStatusCode.InternalServerError;
            long maxHeight = 0L;
            long maxWidth = 0L;
            // Both bounds start at zero and so fall back to 150, which makes the thumbnail fit
            // within 150 by 150.
            if (maxHeight <= 0L)
            {
                maxHeight = 150L;
            }
            if (maxWidth <= 0L)
            {
                maxWidth = 150L;
            }
            using (HttpResponseMessage response = await this.client.GetAsync(string.Format(aka.bje.QZ(), file.DownloadTag, file.Filename)))
            {
                httpStatusCode = response.StatusCode;
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync();
                    // File.WriteAllBytes does not create directories, so the file's folder under
                    // MyDocuments must already exist; an existing file is overwritten.
                    File.WriteAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), file.Folder, file.FilenameAndExtension), data);
                    byte[] array = commerce.Infrastructure.IoC.Resolver.Resolve<ImageResizer>().ResizeImage(data, maxWidth, maxHeight);
                    // A null from the resizer means no thumbnail is written, and the download
                    // still counts as OK.
                    if (array != null)
                    {
                        File.WriteAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), file.Folder, file.FilenameAndExtension + aka.bje.GT()), array);
                    }
                    return HttpStatusCode.OK;
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    unauthorized = true;
                    this.IsAuthenticated = false;
                }
            }
            // Any failure other than 401 is returned right away, with no retry.
            if (!unauthorized)
            {
                return httpStatusCode;
            }
            string username = UserConfig.Instance.getString(aka.bje.ED());
            string password = UserConfig.Instance.getString(aka.bje.Ed());
            string clientId = UserConfig.Instance.getString(aka.bje.Ef());
            // Failed sign-in is reported as Unauthorized whatever status AuthenticateAsync
            // actually received.
            if (!await this.AuthenticateAsync(username, password, clientId, 2L, token))
            {
                return HttpStatusCode.Unauthorized;
            }
            this.IsAuthenticated = true;
            // The retry repeats the same request once; a second 401 clears IsAuthenticated and
            // returns 401 without trying again.
            using (HttpResponseMessage response = await this.client.GetAsync(string.Format(aka.bje.QZ(), file.DownloadTag, file.Filename)))
            {
                httpStatusCode = response.StatusCode;
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync();
                    File.WriteAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), file.Folder, file.FilenameAndExtension), data);
                    byte[] array = commerce.Infrastructure.IoC.Resolver.Resolve<ImageResizer>().ResizeImage(data, maxWidth, maxHeight);
                    if (array != null)
                    {
                        File.WriteAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), file.Folder, file.FilenameAndExtension + aka.bje.GT()), array);
                    }
                    return HttpStatusCode.OK;
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                }
            }
            return httpStatusCode;
        }

        /// <summary>
        /// Same pattern as ConfirmUploadAsync: an empty POST where only success counts, and a 401
        /// clears IsAuthenticated.
        /// </summary>
        internal async Task<bool> ConfirmDownloadAsync(CancellationToken token)
        {
            using (HttpResponseMessage response = await this.client.PostAsync(aka.bje.Qz(), null, token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the order parsed from a success reply, or null on any failure; a 401 also clears
        /// IsAuthenticated.
        /// </summary>
        internal async Task<B2BPedido> GetB2BOrderAsync(CancellationToken token)
        {
            using (HttpResponseMessage response = await this.client.PostAsync(aka.bje.qA(), null, token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<B2BPedido>(await response.Content.ReadAsStringAsync());
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the integer from a success reply. A 400 reply logs the server's JSON string
        /// message with a timestamp and returns 0; a 401 and other failures return -1, and the 401
        /// also clears IsAuthenticated.
        /// </summary>
        internal async Task<int> SendB2BOrderStatusAsync(B2bOrderStatus order, CancellationToken token)
        {
            using (HttpResponseMessage response = await this.client.PostAsync(aka.bje.qa(), new StringContent(JsonConvert.SerializeObject(order), Encoding.UTF8, aka.bje.Jg()), token))
            {
                this.LastStatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync());
                }
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.IsAuthenticated = false;
                    return -1;
                }
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    string message = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    Log.AppendLog(string.Format(aka.bje.qB(), DateTime.Now, message), aka.bje.qb(), aka.bje.qC(), 626);
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Discovery runs only while BaseAddress is null, so the address is set at most once per
        /// client; later calls return the cached ServerName. The base address joins a fixed prefix,
        /// the chosen host and the configured path, with a built-in default when the config value
        /// is empty.
        /// </summary>
        private async Task<string> EnsureServerAsync(CancellationToken token)
        {
            if (this.client.BaseAddress == null)
            {
                string text = await this.FindServerAsync(token);
                string text2 = UserConfig.Instance.getString(aka.bje.EF());
                if (string.IsNullOrEmpty(text2))
                {
                    text2 = aka.bje.qc();
                }
                // If no host answered, the failure value is passed on and the client stays without
                // a base address, so the next call tries discovery again.
                if (text == aka.bje.G())
                {
                    return aka.bje.G();
                }
                this.ServerName = text;
                this.client.BaseAddress = new Uri(aka.bje.qD() + this.ServerName + text2);
                this.client.DefaultRequestHeaders.Accept.Clear();
                // Every later request asks for the same media type that this class uses for its
                // serialised request bodies.
                this.client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(aka.bje.Jg()));
            }
            return this.ServerName;
        }

        /// <summary>
        /// Builds one candidate per semicolon-separated host in UserConfig and appends the
        /// configured port, or 80 when it does not parse. One of two separators is used, chosen by
        /// a substring test on the host. Up to three rounds probe all candidates at once and keep
        /// the first host that answers.
        /// </summary>
        internal async Task<string> FindServerAsync(CancellationToken token)
        {
            int port;
            if (!int.TryParse(UserConfig.Instance.getString(aka.bje.Ee()), out port))
            {
                port = 80;
            }
            List<string> servers = new List<string>();
            // Split keeps empty entries, so a trailing ';' adds a candidate with no host; its
            // probe simply fails.
            foreach (string text in UserConfig.Instance.getString(aka.bje.EE()).Split(new char[]
            {
                ';'
            }))
            {
                if (text.Contains(aka.bje.cK()))
                {
                    servers.Add(text + aka.bje.CG() + port.ToString());
                }
                else
                {
                    servers.Add(text + aka.bje.qd() + port.ToString());
                }
            }
            string found = aka.bje.G();
            for (int attempt = 0; attempt < 3; attempt++)
            {
                // Each round uses a new TaskCompletionSource, so a late answer from an earlier
                // round completes a source nobody awaits and cannot affect the current round.
                TaskCompletionSource<string> completion = new TaskCompletionSource<string>();
                foreach (string server in servers)
                {
                    // The probes are not awaited here; each one reports only by completing the
                    // source, and a probe that fails leaves it untouched.
                    this.ProbeServerAsync(completion, server, token).Forget();
                }
                // Each round waits at most five seconds for a first success. With three silent
                // rounds the search gives up after about fifteen seconds, even though each probe
                // may still run for up to fifteen seconds of its own.
                if (await Task.WhenAny(new Task[]
                {
                    completion.Task,
                    Task.Delay(5000)
                }) == completion.Task)
                {
                    // The source is completed only by TrySetResult, so its task here has succeeded
                    // and Result does not block or throw.
                    found = completion.Task.Result;
                }
                if (!string.IsNullOrEmpty(found))
                {
                    break;
                }
            }
            if (string.IsNullOrEmpty(found))
            {
                return aka.bje.G();
            }
            return found;
        }

        /// <summary>
        /// Uses its own HttpClient, so probing never changes the shared client's base address or
        /// headers. It sends the same GET as GetServerTimeAsync, limited by a 15-second source of
        /// its own instead of the caller's token. Any exception is swallowed, so an unreachable
        /// host just never reports.
        /// </summary>
        private async Task ProbeServerAsync(TaskCompletionSource<string> tsc, string sServer, CancellationToken token)
        {
            using (HttpClient probe = new HttpClient(new HttpClientHandler()))
            {
                probe.DefaultRequestHeaders.Accept.Clear();
                probe.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(aka.bje.Jg()));
                try
                {
                    string text = UserConfig.Instance.getString(aka.bje.EF());
                    if (string.IsNullOrEmpty(text))
                    {
                        text = aka.bje.qc();
                    }
                    probe.BaseAddress = new Uri(aka.bje.qD() + sServer + text);
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                    cancellationTokenSource.CancelAfter(15000);
                    using (HttpResponseMessage response = await probe.GetAsync(aka.bje.QQ(), cancellationTokenSource.Token))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // The first successful probe sets the result; later ones find the task
                            // already completed and leave it alone.
                            lock (this.syncLock)
                            {
                                if (!tsc.Task.IsCanceled && !tsc.Task.IsCompleted && !tsc.Task.IsFaulted)
                                {
                                    tsc.TrySetResult(sServer);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private const string DebugApiPath = "/syncserverdebug/api/";

        public static readonly string[] AvailableServers = new string[]
        {
            aka.bje.cm()
        };

        /// <summary>
        /// The one client shared by all requests; EnsureServerAsync sets its base address and
        /// accept header, and AuthenticateAsync sets its extra default header.
        /// </summary>
        private readonly HttpClient client;
        private string serverName;
        private bool isAuthenticated;
        private HttpStatusCode lastStatusCode;
        private object syncLock;

        /// <summary>
        /// Holds the bytes read so far and the stream length that SaveDownloadedStreamAsync passes
        /// for each DataDownloaded event.
        /// </summary>
        public class ProgressEventArgs : EventArgs
        {
            private readonly long progress;

            private readonly long total;

            public ProgressEventArgs(long Progress, long Total)
            {
                this.progress = Progress;
                this.total = Total;
            }
        }
    }
}
