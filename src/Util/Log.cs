/*
 * Records application log messages in two places: the platform's native logger, resolved through
 * the IoC container, and a separate SQLite log database opened by Init. Until that connection
 * exists, messages go to the in-memory Buffer, which ProcessaLogsPendentes later flushes on a
 * background task. ExportarLogs moves the stored rows into the main database and deletes them from
 * the log database. Every access to the log connection runs inside the Lq lock on LockPoint, which
 * waits up to three minutes and names the holder when it gives up.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using commerce.Infrastructure;
using commerce.Infrastructure.IoC;
using commerce.Infrastructure.SQLite;
using commerce.Services.Platform.Log;

namespace commerce.Util
{
    /// <summary>
    /// Gera o registro de log para a aplicação
    /// </summary>
    public static class Log
    {

        /// <summary>
        /// Holds entries written while no log connection exists; ProcessaLogsPendentes inserts them
        /// and then clears the list.
        /// </summary>
        public static List<commerce.DB.LOG> Buffer { get; private set; } = new List<commerce.DB.LOG>();

        private static readonly object LockPoint = new object();

        #region Database

        private static class DatabaseStatic
        {
            private static SQLite.SQLiteConnection conn;
            public static void InitDatabase(string dbName)
            {
                try
                {

                    // If opening the database or creating the LOG table throws, only an analytics
                    // event is sent. When conn was never assigned, later messages keep landing in
                    // Buffer.
                    conn = new SQLite.SQLiteConnection(dbName);
                    conn.CreateTable<commerce.DB.LOG>();

                }
                catch
                {
                    Analytics.TrackEvent(Label_Util.LBL_LOG_INIT);
                }
            }

            public static SQLite.SQLiteConnection GetConnection()
            {
                return conn;
            }
        }

        #endregion

        /// <summary>
        /// Inicia o sistema de log em memória na classe
        /// </summary>
        /// <param name="dbPathLog">Nome da base de logs</param>
        public static void Init(string dbPathLog)
        {
            DatabaseStatic.InitDatabase(dbPathLog);
        }

        public static void AppendLog(string message,
        [CallerMemberName] string memberName = "",
        [CallerFilePath] string sourceFilePath = "",
        [CallerLineNumber] int sourceLineNumber = 0
            )
        {
            // Each sink has its own try block, so a failing native logger does not stop the
            // database write, and neither failure reaches the caller.
            try { Resolver.Resolve<INativeLog>()?.Log(message); }
            catch { Analytics.TrackEvent(Label_Util.LBL_ERRO_GENERICO); }
            try
            {
                var conn = DatabaseStatic.GetConnection();
                // Null means Init has not run or could not open the database; the entry is kept in
                // Buffer with its own UTC timestamp for later insertion.
                if (conn != null)
                {
                    using (Lock())
                    {
                        conn.Insert(new commerce.DB.LOG()
                        {
                            DATA = DateTime.UtcNow,
                            TEXTO = message
                        });
                    }
                }
                else
                    Buffer.Add(new commerce.DB.LOG()
                    {
                        DATA = DateTime.UtcNow,
                        TEXTO = message
                    });


            }
            catch
            {
                Analytics.TrackEvent(Label_Util.LBL_ERRO_GENERICO);
            }

        }
        public static void AppendError(String message,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0
            )
        {
            // The compiler fills in the caller name, file path and line number, and the four
            // formatted labels are joined into one text stored as TEXTO.
            var msg = string.Format(Label_Util.MSG_LOG_1, memberName) +
                       string.Format(Label_Util.MSG_LOG_2, sourceFilePath) +
                       string.Format(Label_Util.MSG_LOG_3, sourceLineNumber) +
                       string.Format(Label_Util.MSG_LOG_4, message);
            try { Resolver.Resolve<INativeLog>()?.Log(msg); }
            catch { Analytics.TrackEvent(Label_Util.LBL_ERRO_GENERICO); }
            try
            {
                var conn = DatabaseStatic.GetConnection();
                if (conn != null)
                {
                    using (Lock())
                    {
                        conn.Insert(new commerce.DB.LOG()
                        {
                            DATA = DateTime.UtcNow,
                            TEXTO = msg
                        });
                    }
                }
                else
                    Buffer.Add(new commerce.DB.LOG()
                    {
                        DATA = DateTime.UtcNow,
                        TEXTO = msg
                    });
            }
            catch
            {
                Analytics.TrackEvent(Label_Util.LBL_ERRO_GENERICO);
            }
        }

        public static void AppendError(Exception ex,
            [CallerMemberName]string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber]int sourceLineNumber = 0
        )
        {
            // Same layout as the string overload, but the last two parts are the exception's
            // Message and StackTrace instead of a caller message.
            var message = string.Format(Label_Util.MSG_LOG_1, memberName) +
                           string.Format(Label_Util.MSG_LOG_2, sourceFilePath) +
                           string.Format(Label_Util.MSG_LOG_3, sourceLineNumber) +
                           string.Format(Label_Util.MSG_LOG_5, ex.Message) +
                           string.Format(Label_Util.MSG_LOG_6, ex.StackTrace);
            try { Resolver.Resolve<INativeLog>()?.Log(message); }
            catch { Analytics.TrackEvent(Label_Util.LBL_ERRO_GENERICO); }

            try
            {
                var conn = DatabaseStatic.GetConnection();
                if (conn != null)
                {
                    using (Lock())
                    {
                        conn.Insert(new commerce.DB.LOG()
                        {
                            DATA = DateTime.UtcNow,
                            TEXTO = message
                        });
                    }
                }
                else
                    Buffer.Add(new commerce.DB.LOG()
                    {
                        DATA = DateTime.UtcNow,
                        TEXTO = message
                    });


            }
            catch
            {
                Analytics.TrackEvent(Label_Util.LBL_ERRO_GENERICO);
            }

        }

        /// <summary>
        /// Goes only to the native logger with the prefix in front, e.g. "DEBUG: started"; nothing
        /// is stored and any exception is swallowed.
        /// </summary>
        public static void DebugWriteLine(String message, String prefix = "DEBUG")
        {
            try
            {
                var log = Resolver.Resolve<INativeLog>();
                log?.Log($"{prefix}: {message}");
            }
            catch { }
        }
        /// <summary>
        /// Tenta gravar os logs pendentes
        /// </summary>
        public static void ProcessaLogsPendentes()
        {
            // The task runs on the thread pool and this method returns before it finishes. It
            // needs the connection from Init, and Buffer is cleared only after InsertAll completes
            // and the lock is released.
            if (Buffer.Count > 0)



                Task.Run(() =>
                {

                    var conn = DatabaseStatic.GetConnection();
                    using (Lock())
                    {
                        conn.InsertAll(Buffer);
                    }
                    Buffer.Clear();
                });



        }
        public static List<commerce.DB.LOG> GetLogs()
        {
            SQLite.SQLiteConnection conn = DatabaseStatic.GetConnection();
            using (Lock())
            {
                // Returns every stored entry, newest first by DATA.
                return conn.Table<commerce.DB.LOG>().OrderByDescending(x => x.DATA).ToList();
            }
        }

        #region ExportarLogs
        /// <summary>
        /// exporta os logs
        /// </summary>
        /// <returns></returns>
        public static bool ExportarLogs()
        {
            // Export has two phases. First the rows are copied with InsertOrReplaceAll into the
            // main database under that database's own lock. Only if the reported count equals the
            // number read are they deleted from the log database. For example, 10 rows read and 10
            // inserted lead to the delete loop, and if only 9 deletions are counted the result is
            // false. A short copy returns false with the log rows untouched.
            int ret = 0;
            IList<commerce.DB.LOG> logs;
            var conn = DatabaseStatic.GetConnection();
            using (Lock())
            {
                logs = conn.Table<commerce.DB.LOG>().ToList();
            }
            var conndb = Database.GetConnection(false);
            using (conndb.Lock())
            {
                ret = conndb.InsertOrReplaceAll(logs);
            }
            if (ret != logs.Count)
            {
                return false;
            }
            ret = 0;
            using (Lock())
            {
                foreach (var item in logs)
                {
                    ret += conn.Delete(item);
                }
            }

            return ret == logs.Count;
        }
        #endregion

        #region Lock
        /// <summary>
        /// CallerName defaults to the calling method's name, so a timeout message can say who held
        /// the lock and who was waiting.
        /// </summary>
        private static IDisposable Lock([CallerMemberName] string CallerName = null)
        {
            return new Lq(LockPoint, CallerName);
        }
        private class Lq : IDisposable
        {
            private readonly object lockPoint;
            private readonly bool locked;
            private static string lockedBy;

            public Lq(object lockPoint, string CallerName)
            {
                this.lockPoint = lockPoint;
                // Waits up to three minutes. On timeout the exception reports lockedBy, which is
                // static and so holds the last caller that took the lock through any instance.
                System.Threading.Monitor.TryEnter(this.lockPoint, TimeSpan.FromMinutes(3), ref this.locked);
                if (this.locked)
                {
                    Lq.lockedBy = CallerName;
                    return;
                }
                else
                    throw new Exception(string.Format(LogDB.MSG_ERRO_LOCK, Lq.lockedBy, CallerName));
            }

            public void Dispose()
            {
                // The constructor throws when the lock is not taken, so a constructed instance
                // always exits the monitor it entered. Monitor is reentrant, so nested Lock calls
                // on one thread do not deadlock.
                if (this.locked)
                {
                    Monitor.Exit(this.lockPoint);
                }
            }
        }
        #endregion
    }
}
