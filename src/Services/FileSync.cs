/*
 * Finds image files that are missing on disk and downloads them one at a time on a background
 * task, through one shared instance. DownloadAllFiles reads the product photo and linked-file
 * tables from the local database and keeps only entries whose file is not already present. It
 * passes those to Download, and DownloadProdutoImage queues a single product image the same way.
 * Download merges new entries into a shared pending list under a lock and starts the worker, which
 * exits at once if one is already running, so repeated calls only add work. The worker reports
 * each file through FileDownloaded and the end of a run through Finished, and both static events
 * are raised with a null sender.
 */
using commerce.Services.Platform.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace commerce.Services
{
    public class FileSync
    {
        /// <summary>
        /// Both events start with an empty delegate, so invoking them never meets a null delegate
        /// even when nothing has subscribed.
        /// </summary>
        public static event EventHandler<FileSyncProgressEventArgs> FileDownloaded = delegate { };
        public static event EventHandler<FileSyncResultEventArgs> Finished = delegate { };
        /// <summary>
        /// The same token is passed to every download and authentication call the worker makes.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Pending files, newest first, shared between callers of Download and the worker task and
        /// guarded by LockDownloadList.
        /// </summary>
        private List<Infrastructure.DownloadFile> listDownloadFiles = new List<Infrastructure.DownloadFile>();
        /// <summary>
        /// DownloadProdutoImage checks for this value only.
        /// </summary>
        internal enum EnumFileForDownload
        {
            /// <summary>
            /// Imagens dos produtos
            /// </summary>
            Product = 1,
        }
        /// <summary>
        /// Set true when a worker starts and false when it stops; while it is true, further
        /// Download calls only enqueue files.
        /// </summary>
        public bool IsRunning { get; private set; } = false;
        /// <summary>
        /// Set by Cancel, cleared at the start of DownloadAllFiles, and checked by the worker
        /// before each file.
        /// </summary>
        public bool IsCancel { get; private set; } = false;
        /// <summary>
        /// Denominator for progress: it grows by one for each newly queued file and is reset to the
        /// remaining pending count when a run empties the list.
        /// </summary>
        public long DownloadCount { get; private set; } = 0;

        private object LockDownloadList = new object();

        /// <summary>
        /// As raised in this class, File is set when the download returned OK and FailedFile is set
        /// otherwise, so only one of them is non-null.
        /// </summary>
        public class FileSyncProgressEventArgs : EventArgs
        {
            /// <summary>
            /// Computed as counter divided by DownloadCount; for example, the third file of 4
            /// queued gives 0.75.
            /// </summary>
            public double Progress { get; private set; }
            public Infrastructure.DownloadFile File { get; private set; }
            public Infrastructure.DownloadFile FailedFile { get; private set; }
            public FileSyncProgressEventArgs(double Progress, Infrastructure.DownloadFile File, Infrastructure.DownloadFile FailedFile)
            {
                this.Progress = Progress;
                this.File = File;
                this.FailedFile = FailedFile;
            }
        }

        /// <summary>
        /// Success is true only when the worker finds the pending list empty or works through it to
        /// the end.
        /// </summary>
        public class FileSyncResultEventArgs : EventArgs
        {
            public bool Success { get; private set; }
            public FileSyncResultEventArgs(bool Success)
            {
                this.Success = Success;
            }
        }
        private static FileSync instance = null;
        private static object padlock = new object();

        /// <summary>
        /// Lazily created shared instance; the lock ensures that only one instance is created when
        /// threads race on first access.
        /// </summary>
        public static FileSync Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new FileSync();
                    }
                    return instance;
                }
            }
        }


        /// <summary>
        /// The returned task completes when scanning and queueing end, not when the downloads
        /// finish, because the worker runs on its own task.
        /// </summary>
        public Task DownloadAllFilesAsync()
        {
            return Task.Run(() => { DownloadAllFiles(); });
        }

        public void DownloadAllFiles()
        {
            // Clears an earlier cancel so that a new scan can start downloads again.
            IsCancel = false;

            try
            {
                List<Infrastructure.DownloadFile> files = null;

                Util.Log.AppendLog($"DownloadAllFiles()", "FileSync.cs", "DownloadAllFile", 122);

                var storage = Infrastructure.IoC.Resolver.Resolve<Services.Platform.Device.IStorageInfo>();

                // At least 100 MiB (104,857,600 bytes) of free space is required, otherwise
                // nothing is queued.
                if (storage.AvailableSpace < 100 * 1024 * 1024)
                {
                    Util.Log.AppendLog($"DownloadAllFiles() not enough space {storage.AvailableSpace}", "FileSync.cs", "DownloadAllFile", 127);
                    return;
                }

                var db = Util.Database.GetConnection(false);

                if (db == null)
                {
                    Util.Log.AppendLog($"DownloadAllFiles() database null", "FileSync.cs", "DownloadAllFile", 135);
                    return;
                }

                List<Infrastructure.Tuple<string>> produtoFotos = null;
                List<Infrastructure.Tuple<System.Guid>> banners = null;
                // Both queries run under one database lock, and a missing table leaves its list
                // null so that source is skipped below instead of failing.
                using (db.Lock("FileSync.cs"))
                {
                    if (!db.TableExists<DB.PRODUTO_FOTO>())
                    {
                        Util.Log.AppendLog($"DownloadAllFiles() cannot find table PRODUTO_FOTO", "FileSync.cs", "DownloadAllFile", 148);
                    }
                    else
                    {
                        produtoFotos = db.Query<Infrastructure.Tuple<string>>("SELECT [ARQUIVO] AS Item1 FROM PRODUTO_FOTO ", new object[] { });
                    }

                    if (!db.TableExists<DB.BANNER>())
                    {
                        Util.Log.AppendLog($"DownloadAllFiles() cannot find table ARQUIVO_VINCULO", "FileSync.cs", "DownloadAllFile", 157);
                    }
                    else
                    {
                        banners = db.Query<Infrastructure.Tuple<System.Guid>>("SELECT [ID_ARQUIVO] AS Item1 FROM [ARQUIVO_VINCULO] ", new object[] { });
                    }

                }


                if (produtoFotos != null)
                {
                    // Product photos are checked for and stored under Documents/Produto; the
                    // folder is created first so the existence checks have a directory to look in.
                    var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Produto");

                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                    if (files == null)
                    {
                        files = new List<Infrastructure.DownloadFile>();
                    }

                    foreach (var item in produtoFotos)
                    {
                        // The existence check uses the whole stored value as the file name,
                        // including any part before a bar.
                        if (!System.IO.File.Exists(System.IO.Path.Combine(path, item.Item1)))
                        {
                            // A value containing a bar is split at the last one: "a|b|c.jpg" gives
                            // upload "a|b" and filename "c.jpg". Without a bar, the whole value
                            // goes in the third argument and the fourth is empty.
                            if (item.Item1.Contains("|"))
                            {
                                var upload = item.Item1.Substring(0, item.Item1.LastIndexOf("|"));
                                var filename = item.Item1.Substring(item.Item1.LastIndexOf("|") + 1);
                                files.Add(new Infrastructure.DownloadFile("Path", "Produto", upload, filename));
                            }
                            else
                            {
                                files.Add(new Infrastructure.DownloadFile("Path", "Produto", item.Item1, string.Empty));
                            }

                        }

                    }
                }

                if (banners != null)
                {
                    // Linked files are looked for under Documents/Files, named by the string form
                    // of their Guid.
                    var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Files");

                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                    if (files == null)
                    {
                        files = new List<Infrastructure.DownloadFile>();
                    }

                    foreach (var item in banners)
                    {
                        if (!System.IO.File.Exists(System.IO.Path.Combine(path, item.Item1.ToString())))
                        {
                            files.Add(new Infrastructure.DownloadFile("File", "Files", item.Item1.ToString(), string.Empty));
                        }

                    }
                }


                // The list stays null only when neither table was available; an empty list still
                // reaches Download, whose worker then raises Finished with success if nothing else
                // is pending.
                if (files != null)
                {
                    Download(files);
                }

            }
            catch (Exception e)
            {
                // An exception during the scan is logged and swallowed, and this method raises no
                // Finished event itself.
                Util.Log.AppendError(e, "FileSync.cs", "DownloadAllFile", 239);
            }
        }

        /// <summary>
        /// Each entry not already pending is inserted at the front, so queuing [A, B] into an empty
        /// list gives [B, A]. The Contains check relies on DownloadFile's equality, and
        /// DownloadCount counts only the new entries. The worker start is attempted even when List
        /// is null.
        /// </summary>
        internal void Download(List<Infrastructure.DownloadFile> List)
        {
            if (List != null)
            {
                lock (LockDownloadList)
                {
                    foreach (var item in List)
                    {
                        if (!listDownloadFiles.Contains(item))
                        {
                            listDownloadFiles.Insert(0, item);
                            DownloadCount++;
                        }
                    }
                }
            }
            DownloadFile(tokenSource.Token);
        }

        /// <summary>
        /// Only sets flags; a running worker sees them at its next check, after the current file,
        /// and raises Finished(false).
        /// </summary>
        internal void Cancel()
        {
            IsCancel = true;
            IsRunning = false;
        }

        private void DownloadFile(CancellationToken token)
        {
            // IsRunning is tested and set inside one lock, so two concurrent callers cannot both
            // start a worker.
            lock (LockDownloadList)
            {
                if (IsRunning)
                {
                    return;
                }
                IsRunning = true;
            }
            // The worker runs without being awaited, so Download returns to its caller
            // immediately.
            Task.Run(async () =>
              {
                  try
                  {
                      if (IsCancel)
                      {
                          IsRunning = false;
                          return;
                      }

                      lock (LockDownloadList)
                      {
                          if (listDownloadFiles.Count == 0)
                          {
                              IsRunning = false;
                              Finished?.Invoke(null, new FileSyncResultEventArgs(true));
                              return;
                          }
                      }


                      // A 1-based index of the file being processed, used as the numerator of
                      // progress.
                      long counter = 1;
                      // Allows a single re-authentication per file and is reset once that file is
                      // done.
                      bool retry = false;
                      // One client serves the whole run and is disposed when the loop ends.
                      using (global::A.SyncClient selsabex = new global::A.SyncClient())
                      {
                          while (true)
                          {
                              // Free space is checked again before each file, and the run stops
                              // with Finished(false) below 100 MiB.
                              var storage = Infrastructure.IoC.Resolver.Resolve<Services.Platform.Device.IStorageInfo>();

                              if (storage.AvailableSpace < 100 * 1024 * 1024)
                              {
                                  Util.Log.AppendLog($"DownloadFile() not enough space {storage.AvailableSpace}", "FileSync.cs", "DownloadFile", 322);
                                  IsRunning = false;
                                  Finished?.Invoke(null, new FileSyncResultEventArgs(false));
                                  return;
                              }

                              if (IsCancel)
                              {
                                  IsRunning = false;
                                  Finished?.Invoke(null, new FileSyncResultEventArgs(false));
                                  return;
                              }
                              Infrastructure.DownloadFile file = null;

                              lock (LockDownloadList)
                              {
                                  // Always takes the head of the list, where Download also
                                  // inserts, so files queued during a run are fetched before older
                                  // ones.
                                  file = listDownloadFiles[0];
                              }


                              try
                              {
                                  if (file == null)
                                  {
                                      continue;
                                  }

                                  var statuscode = await selsabex.DownloadFileAsync(file, token);

                                  // On a 401 the stored default user, password and company id are
                                  // used to log in again and the same file is tried once more. A
                                  // second 401 for that file, a rejected login or an error while
                                  // logging in ends the run with Finished(false).
                                  if (statuscode == System.Net.HttpStatusCode.Unauthorized)
                                  {
                                      //vamos fazer um retry 
                                      if (retry)
                                      {
                                          IsRunning = false;
                                          Finished?.Invoke(null, new FileSyncResultEventArgs(false));
                                          return;
                                      }

                                      try
                                      {
                                          var user = Util.UserConfig.Instance.getString(Infrastructure.Constantes.SettingsDefaultUser);
                                          var pwrd = Util.UserConfig.Instance.getString(Infrastructure.Constantes.SettingsDefaultPassword);
                                          var entidade = Util.UserConfig.Instance.getString(Infrastructure.Constantes.SettingsDefaultCompanyId);
                                          var login = await selsabex.AuthenticateAsync(user, pwrd, entidade, 2, token);

                                          if (!login)
                                          {
                                              IsRunning = false;
                                              Finished?.Invoke(null, new FileSyncResultEventArgs(false));
                                              return;
                                          }

                                      }
                                      catch (Exception e)
                                      {
                                          Util.Log.AppendError(e, "FileSync.cs", "DownloadFile", 385);
                                          IsRunning = false;
                                          Finished?.Invoke(null, new FileSyncResultEventArgs(false));
                                          return;
                                      }

                                      retry = true;
                                      continue;

                                  }

                                  // Any status other than OK counts as a failure and is reported
                                  // in FailedFile, and the run goes on.
                                  if (statuscode == System.Net.HttpStatusCode.OK)
                                  {
                                      FileDownloaded?.Invoke(null, new FileSyncProgressEventArgs((double)counter / DownloadCount, file, null));
                                  }
                                  else
                                  {
                                      FileDownloaded?.Invoke(null, new FileSyncProgressEventArgs((double)counter / DownloadCount, null, file));
                                  }

                              }
                              catch (Exception ex)
                              {
                                  // An exception from a single download is logged and reported as
                                  // a failure for that file, without stopping the run.
                                  Util.Log.AppendError(ex, "FileSync.cs", "DownloadFile", 435);
                                  FileDownloaded?.Invoke(null, new FileSyncProgressEventArgs((double)counter / DownloadCount, null, file));
                              }

                              retry = false;

                              lock (LockDownloadList)
                              {
                                  // The file is removed whether it succeeded or failed, so a
                                  // failed file is not tried again in this run.
                                  if (listDownloadFiles.Contains(file))
                                  {
                                      listDownloadFiles.Remove(file);
                                  }
                              }

                              counter++;

                              // Cancel clears IsRunning, so a cancel made during a download ends
                              // the run here, after that file.
                              if (!IsRunning)
                              {
                                  Finished?.Invoke(null, new FileSyncResultEventArgs(false));
                                  return;
                              }

                              file = null; //just to know the current file....
                              if (listDownloadFiles.Count <= 0)
                              {
                                  break;
                              }
                          }
                      }

                      // DownloadCount is reset to what is still pending so that progress for a
                      // later batch starts from its own count.
                      lock (LockDownloadList)
                      {
                          DownloadCount = listDownloadFiles.Count;
                      }

                      IsRunning = false;
                      Finished?.Invoke(null, new FileSyncResultEventArgs(true));
                      return;
                  }
                  catch (Exception ex)
                  {
                      IsRunning = true;
                      Util.Log.AppendError(ex, "FileSync.cs", "DownloadFile", 488);
                  }

                  // Reached only after an unexpected error in the worker, which is reported as a
                  // failed run.
                  IsRunning = false;
                  Finished?.Invoke(null, new FileSyncResultEventArgs(false));
              });
        }

        /// <summary>
        /// Queues one product image into the folder named by the ProdutoFotoPath setting, splitting
        /// Name at its last bar the same way as the scan. Other enum values do nothing. Unlike the
        /// scan, it checks neither for an existing file nor for free space before queueing.
        /// </summary>
        internal void DownloadProdutoImage(EnumFileForDownload File, string Name)
        {

            if (File == EnumFileForDownload.Product)
            {
                List<Infrastructure.DownloadFile> files = new List<Infrastructure.DownloadFile>();
                var path = Util.AppConfig.Instance["ProdutoFotoPath"];
                Infrastructure.DownloadFile file;
                if (Name.Contains("|"))
                {
                    var upload = Name.Substring(0, Name.LastIndexOf("|"));
                    var filename = Name.Substring(Name.LastIndexOf("|") + 1);
                    file = new Infrastructure.DownloadFile("Path", path, upload, filename);
                } 
                else
                {
                    file = new Infrastructure.DownloadFile("Path", path, Name, string.Empty);
                }

               files.Add(file);
                Download(files);
            }
        }


    }
}
