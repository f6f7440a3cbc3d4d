/*
 * Keeps one shared, locked SQLite connection to a database file. At startup it creates or migrates
 * a table for each concrete class in the commerce.DB namespace, and it loads server data streamed
 * as JSON into those tables. Init must run first to set the path and open the connection. Startup
 * then builds the schema, runs an integrity query, sets IsLoaded and raises DatabaseLoaded. The
 * connection getters return the shared connection only once that flag is set, and callers lock it
 * around their work. importaTabela routes each incoming table by name to parsers that upsert rows
 * or delete by key inside one transaction, while GetModifiedObjects gathers locally changed rows
 * as header-plus-values lists for sending back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;
using System.Linq;
using System.IO;
using Nextdata.Extensions;
using Newtonsoft.Json;
using System.Collections;
using Microsoft.AppCenter.Analytics;
using commerce.Infrastructure.SQLite;
using commerce.Util;
using commerce.DB;
using A;
using SQLiteConnectionWithLock = commerce.Infrastructure.SQLite.SQLiteConnectionWithLock;
using SQLiteAsyncConnection = commerce.Infrastructure.SQLite.SQLiteAsyncConnection;

namespace commerce.Util
{
    /// <summary>
    /// All state here is static, so the connection, the file path and the loaded flag are shared by
    /// every thread in the process, including the thread-pool task that Startup runs on.
    /// </summary>
    public static class Database
    {
        // Properties
        /// <summary>
        /// Namespace of the entity classes, put before a table name to find its type.
        /// </summary>
        public const string ModelPrefix = "commerce.DB.";
        /// <summary>
        /// Path given to Init. The shared connection, the short-lived connections inside Startup
        /// and the replacement made by CloseConnections all open this same file. The getters return
        /// null while it is unset.
        /// </summary>
        private static string DbName;
        /// <summary>
        /// Replaced with a new instance by DropDatabase and CloseConnections rather than reopened,
        /// so a caller that kept the earlier reference still holds the closed object.
        /// </summary>
        private static SQLiteConnectionWithLock SQLiteConnection = null;

        /// <summary>
        /// Starts with an empty delegate, so raising it needs no subscriber. Startup raises it with
        /// a null sender and an index, a total and a label for each step.
        /// </summary>
        public static event EventHandler<DatabaseProgressEventArgs> ProgressStartup = delegate { };

        /// <summary>
        /// Raised at the end of every Startup run with null sender and null args, from the task's
        /// thread, after any USERCONFIG defaults have been written.
        /// </summary>
        public static event EventHandler<EventArgs> DatabaseLoaded = delegate { };

        private static bool __isLoaded;
        /// <summary>
        /// Gate for all data access. DropDatabase clears it before deleting the file, and Startup
        /// sets it after the integrity query. The getters return null while it is false unless
        /// forced. importaTabela ignores input while it is false, and the import loops stop
        /// mid-stream once it turns false.
        /// </summary>
        public static bool IsLoaded {
            get {
                return __isLoaded;
            }
            private set {
                __isLoaded = value;
            }
        }

        // Methods
        public static void Init(string dbName)
        {
            // Set the DB path
            DbName = dbName;
            // Opens the connection right away, but IsLoaded stays false, so GetConnection still
            // returns null until Startup finishes unless the caller passes true.
            SQLiteConnection = new SQLiteConnectionWithLock(new SQLiteConnectionString(DbName, true), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }

        /// <summary>
        /// Reports 10, 20, 30 and 90 to Progresso as stages finish. The connection is closed while
        /// its lock is held, so the file is deleted only after any thread holding that lock has
        /// released it.
        /// </summary>
        public async static Task DropDatabase(Action<int> Progresso)
        {
            using (var l = SQLiteConnection.Lock()) { // Coloca um lock na futura conexão com o sqlite
                SQLiteConnection.Dispose(); // Fecha a conexão com o sqlite
                SQLiteConnection.Close(); // Fecha a conexão com o sqlite
            }
            IsLoaded = false; // Seta isLoaded como falso para impedir demais operações na base
            File.Delete(DbName); // Deleta a base

            Progresso?.Invoke(10);

            // The Logs folder is emptied by deleting and recreating it, and only if it already
            // exists. A missing folder is created later by Startup instead.
            var SparkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Logs");

            if (Directory.Exists(SparkPath)) {
                Directory.Delete(SparkPath, true);
                Directory.CreateDirectory(SparkPath);
            }

            Progresso?.Invoke(20);

            // Photos gets the same delete-and-recreate treatment, but nothing in Startup creates
            // it when it is absent.
            var PhotosPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Photos");

            if (Directory.Exists(PhotosPath)) {
                Directory.Delete(PhotosPath, true);
                Directory.CreateDirectory(PhotosPath);
            }

            Progresso?.Invoke(30);

            // The Create flag makes SQLite produce a new empty file at the same path.
            SQLiteConnection = new SQLiteConnectionWithLock(new SQLiteConnectionString(DbName, true), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create); // Cria uma nova conexao
            IsLoaded = false;

            // On the empty file, Startup creates every table and finds USERCONFIG empty, so
            // factory defaults are written before it returns.
            await Startup(); // Atualiza a base

            Progresso?.Invoke(90);

            // Runs only after the awaited Startup has completed, so the reload sees the rebuilt
            // USERCONFIG table.
            UserConfig.Instance.Reload();
        }

        /// <summary>
        /// The whole body runs on a thread-pool task, and the returned Task completes after
        /// DatabaseLoaded is raised. SkipTest skips only the folder and schema step; the integrity
        /// query, the IsLoaded switch and the USERCONFIG check always run. An exception outside the
        /// per-type catch faults the Task and leaves IsLoaded false.
        /// </summary>
        public static Task Startup(bool SkipTest = false)
        {
            return Task.Run(() => {
                if(!SkipTest) {
                    var SparkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Logs");

                    if (!Directory.Exists(SparkPath)) { // Verifica se a pasta não existe
                        Directory.CreateDirectory(SparkPath); // Cria a pasta
                    }

                    // Schema work uses its own connection on DbName rather than the shared field.
                    // That connection is closed once its lock is released.
                    using (var sqliteConnection = new SQLiteConnectionWithLock(new SQLiteConnectionString(DbName, true), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create)) {
                        using (sqliteConnection.Lock()) {
                            // SYNCACTION is created before the loop because the loop queries and
                            // inserts into it for each table it creates or migrates, and
                            // SYNCACTION may come late in type enumeration order.
                            if (!sqliteConnection.TableExists<SYNCACTION>()) {
                                sqliteConnection.CreateTable<SYNCACTION>();
                            }

                            Assembly assembly = typeof(Database).GetTypeInfo().Assembly;
                            int i = 0;
                            // Copied to a list to get a total for the progress events. The total
                            // counts every exported type, not only the entity classes the filter
                            // keeps.
                            List<Type> types = new List<Type>(assembly.ExportedTypes);
                            foreach (var t in types) {
                                // Raised before the filter, so the index advances for every
                                // exported type. With 50 exported types, the loop reports 0
                                // through 49 of 50.
                                ProgressStartup?.Invoke(null, new DatabaseProgressEventArgs(i++, types.Count, t.Name));
                                try {
                                    // Keeps only non-abstract classes whose namespace is exactly
                                    // commerce.DB. Types in nested namespaces are skipped.
                                    if (t.Namespace == "commerce.DB" && t.GetTypeInfo().IsClass && !t.GetTypeInfo().IsAbstract) {
                                        var Update = false;
                                        // Update becomes true only for a missing table or one
                                        // reported as needing migration. CreateTable is called on
                                        // all three branches, including for a table that needs
                                        // nothing.
                                        if (!sqliteConnection.TableExists(t)) {
                                            Update = true;
                                            sqliteConnection.CreateTable(t);
                                        } else {
                                            if (sqliteConnection.TableNeedsMigration(t)) {
                                                Update = true;
                                                sqliteConnection.CreateTable(t);
                                                sqliteConnection.MigrateTable(t);
                                            } else {
                                                sqliteConnection.CreateTable(t);
                                            }
                                        }
                                        // Only SQLiteObject subclasses get a SYNCACTION row. The
                                        // lookup by TABLE keeps one row per table name, so later
                                        // migrations leave an existing row, including its ACTION,
                                        // unchanged.
                                        if (Update && typeof(SQLiteObject).GetTypeInfo().IsAssignableFrom(t.GetTypeInfo())) {
                                            var tMapping = sqliteConnection.Table<SYNCACTION>().Where(c => c.TABLE == t.Name).FirstOrDefault();
                                            if (tMapping == null) {
                                                tMapping = new SYNCACTION() {
                                                    SYNCACTION_ID = Guid.NewGuid(),
                                                    TABLE = t.Name,
                                                    ACTION = 1
                                                };
                                                sqliteConnection.Insert(tMapping);
                                            }
                                        }
                                    }
                                } catch (Exception ex) {
                                        // A failure for one type is reported and logged, and the
                                        // loop moves on to the next type, so one bad table does
                                        // not stop the rest of the schema setup.
                                        Analytics.TrackEvent("Common_Functions_DatabaseStatupError", new Dictionary<string, string> {
                                            { "Type", t?.Name },
                                            { "Error", ex.Message }
                                    });
                                    Log.AppendError(t?.Name, "Database.cs", "Startup", 172);
                                    Log.AppendError(ex, "Database.cs", "Startup", 173);
                                    // The same index is reported again, with the exception message
                                    // in place of the type name.
                                    ProgressStartup?.Invoke(null, new DatabaseProgressEventArgs(i, types.Count, ex.Message));
                                }
                            }
                            ProgressStartup?.Invoke(null, new DatabaseProgressEventArgs(++i, types.Count, "USERCONFIG"));
                        }
                        sqliteConnection.Close();
                    }
                }

                ProgressStartup?.Invoke(null, new DatabaseProgressEventArgs(1, 1, "DATABASETEST"));
                // Testa se a base está íntegra
                using (var sqliteConnection = new SQLiteConnectionWithLock(new SQLiteConnectionString(DbName, true), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create)) {
                    using (sqliteConnection.Lock()) {
                        // The query scans PRODUTO_RELACIONADO. Any result other than "0000000" is
                        // only reported to analytics; startup carries on either way. An empty
                        // table gives a NULL result, which is not reported.
                        var teste = sqliteConnection.ExecuteScalar<string>("SELECT (SELECT (COUNT(PARENT_PRODUTO_ID || '_' || FILHO_PRODUTO_ID) + PARENT_PRODUTO_ID) FROM PRODUTO_RELACIONADO GROUP BY PARENT_PRODUTO_ID ORDER BY COUNT(PARENT_PRODUTO_ID || '_' || FILHO_PRODUTO_ID) DESC LIMIT 1) - (COUNT(PARENT_PRODUTO_ID || '_' || FILHO_PRODUTO_ID) + PARENT_PRODUTO_ID) AS ESTA FROM PRODUTO_RELACIONADO GROUP BY PARENT_PRODUTO_ID ORDER BY COUNT(PARENT_PRODUTO_ID || '_' || FILHO_PRODUTO_ID) LIMIT 1");
                        if (teste != null && teste.ToLower() != "0000000") {
                            Analytics.TrackEvent("Database_Corrupted", new Dictionary<string, string> {
                                {  "Error", teste },
                                {  "DATA", DateTime.UtcNow.Ticks.ToString() }
                            });
                        }
                    }
                    sqliteConnection.Close();
                }

                // Must be set before GetConnection, which returns null while the flag is false.
                // Otherwise sqli would be null and the Lock call below would throw.
                IsLoaded = true;
                var sqli = GetConnection();

                Log.ProcessaLogsPendentes();

                var GerarUserConfig = false;

                using (var l = sqli.Lock()) {
                    // The count is read under the lock, and the lock is released before
                    // FactoryDefaults runs, so that call is not made while this thread holds it.
                    GerarUserConfig = sqli.Table<USERCONFIG>().Count() == 0;
                }

                // Only when USERCONFIG has no rows, as on a first run or right after DropDatabase.
                if (GerarUserConfig) {
                    UserConfig.Instance.FactoryDefaults();
                }

                // Handlers run on the Startup task's thread, not the caller's.
                DatabaseLoaded?.Invoke(null, null);
            });
        }

        /// <summary>
        /// Returns the same shared instance on every call; callers take its Lock themselves, as the
        /// methods below do. Passing true skips only the IsLoaded check, so the result is still
        /// null before Init.
        /// </summary>
        internal static SQLiteConnectionWithLock GetConnection(bool c = false)
        {
            if (!IsLoaded && !c) {
                return null;
            }
            if (DbName == null) {
                return null;
            }
            if (SQLiteConnection == null) {
                return null;
            }

            return SQLiteConnection;
        }

        /// <summary>
        /// A new wrapper is built on each call. Its lambda reads the field when invoked rather than
        /// capturing the current instance, so it reaches whatever connection CloseConnections or
        /// DropDatabase last stored.
        /// </summary>
        internal static SQLiteAsyncConnection GetAsyncConnection(bool c = false)
        {
            if (!IsLoaded && !c) {
                return null;
            }
            if (DbName == null) {
                return null;
            }
            if (SQLiteConnection == null) {
                return null;
            }

            return new SQLiteAsyncConnection(() => SQLiteConnection);
        }

        /// <summary>
        /// Closes the shared connection under its lock and opens a fresh one on the same file.
        /// </summary>
        internal static void CloseConnections()
        {
            // Does nothing if Init never ran.
            if (SQLiteConnection == null)
                return;
            using (SQLiteConnection.Lock())
                SQLiteConnection.Close();
            // IsLoaded is left as it was, so the getters immediately hand out the new connection.
            SQLiteConnection = new SQLiteConnectionWithLock(new SQLiteConnectionString(DbName, true), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);
        }

        /// <summary>
        /// Used only by GenId.
        /// </summary>
        static object ConnLock = new object();

        /// <summary>
        /// table is a class name without namespace. The new id lies above both the largest stored
        /// key and the GEN_ID counter. With a stored maximum of 41 and MAXID 40, the counter
        /// becomes 41, which is not above 41, so 42 is stored and returned. With MAXID 50, the
        /// result is 51. With no GEN_ID row, it is 42 and a new row is written. With an empty table
        /// and no row, it is 1.
        /// </summary>
        public static Guid GenId(string table)
        {
            // Type.GetType with a namespace-qualified name searches only the calling assembly and
            // the core library. An unknown name gives null, and the loop below then throws
            // NullReferenceException.
            var T = Type.GetType("commerce.DB." + table);
            var PropId = "<GUID_EMPTY>";
            foreach (var prop in T.GetRuntimeProperties()) {
                if (prop.GetCustomAttribute<PrimaryKeyAttribute>() != null) {
                    PropId = prop.Name;
                    break;
                }
            }

            // The static lock, together with the GEN_ID counter, keeps two callers in this process
            // from receiving the same id. The connection's own lock, taken first as every other
            // user of the connection takes it, keeps the counter's commit out of another thread's
            // open transaction, such as a table import.
            using (GetConnection().Lock())
            lock (ConnLock) {
                var Instance = GetConnection();

                var @long = 0L;
                // The largest key is read as text. An empty table yields null, which leaves @long
                // at 0.
                var value = Instance.ExecuteScalar<string>("SELECT MAX(" + PropId + ") FROM " + table);
                if (!String.IsNullOrEmpty(value)) {
                    // Throws FormatException if the stored text is not in a GUID format.
                    @long = new Guid(value).ToLong();
                }

                // GEN_ID rows are keyed by the table name.
                var gen = Instance.Find<GEN_ID>(table);
                Guid cod;
                if(gen != null) {
                    gen.MAXID++;
                    if(gen.MAXID <= @long) {
                        gen.MAXID = @long + 1;
                    }
                    cod = gen.MAXID.ToGuid();
                } else {
                    cod = (@long + 1).ToGuid();
                    gen = new GEN_ID();
                    gen.NOME_TABELA = table;
                    gen.MAXID = @long + 1;
                }

                Instance.InternalInsertOrReplace(gen);

                Instance.Commit();

                return cod;
            }
        }

        /// <summary>
        /// sProperty is matched as a column name through the table mapping. The result is the boxed
        /// value, or null when the row or column is not found. GetConnection is not checked, so a
        /// call before loading throws at Lock.
        /// </summary>
        public static object GetPropertyValueFromId<T>(string sProperty, Guid Id, bool UseCache = false) where T : class, new()
        {
            var sqlConnection = GetConnection();
            using (sqlConnection.Lock()) {
                T objLoad = null;
                if (UseCache) {
                    objLoad = sqlConnection.FindInCache<T>(Id);
                } else {
                    objLoad = sqlConnection.Find<T>(Id);
                }

                var Property = sqlConnection.GetMapping(typeof(T)).FindColumn(sProperty);

                if (Property != null && objLoad != null) {
                    return Property.GetValue(objLoad);
                }
            }

            return null;
        }

        /// <summary>
        /// Exact names are tested before the '#' prefix, so "#TABELAS_SINCRONIZADAS" reaches
        /// importaSincronizado. Any other name starting with '#' is treated as a list of deletions,
        /// and every remaining name as rows to upsert. The find cache is cleared before any of them
        /// reads.
        /// </summary>
        public static void importaTabela(string tabela, JsonTextReader jsonReader)
        {
            if (!IsLoaded)
                return;

            DatabaseConnection.ClearFindCache();

            if (tabela == "CONTROLINFO") {
                importaControlInfo(jsonReader);
            } else if (tabela == "USERCONFIG") {
                importaUserConfig(jsonReader);
            } else if (tabela == "#TABELAS_SINCRONIZADAS") {
                importaSincronizado(jsonReader);
            } else if (tabela.StartsWith("#")) {
                decodeQuery(tabela, jsonReader);
            } else {
                parseTabela(tabela, jsonReader);
            }
        }

#region Funções Dump
#region importaControlInfo   
        /// <summary>
        /// Deserializing moves the reader past this table's value. The result is discarded.
        /// </summary>
        static void importaControlInfo(JsonTextReader jsonReader)
        {
            var serializer = new JsonSerializer();
            serializer.Deserialize<Dictionary<string, object>>(jsonReader);
        }
#endregion

#region importaUserConfig
        /// <summary>
        /// Only the ValorInt and ValorDateTime keys are copied into ControlInfo. Json.NET returns
        /// integers as Int64, and with default date handling it returns dates as DateTime, so the
        /// casts match. Any other shape throws InvalidCastException.
        /// </summary>
        static void importaUserConfig(JsonTextReader jsonReader)
        {
            var serializer = new JsonSerializer();

            var x = serializer.Deserialize<Dictionary<string, object>>(jsonReader);

            if (x.ContainsKey("ValorInt")) {
                ControlInfo.SetControlInfo("ValorInt", (long)x["ValorInt"]);
            }
            if (x.ContainsKey("ValorDateTime")) {
                ControlInfo.SetControlInfo("ValorDateTime", (DateTime)x["ValorDateTime"]);
            }
        }
#endregion

        /// <summary>
        /// Reads a JSON array of table names. Only names that resolve to a commerce.DB type get a
        /// statement, and all of them run under one lock.
        /// </summary>
        static void importaSincronizado(JsonTextReader jsonReader)
        {
            var serializer = new JsonSerializer();

            var x = serializer.Deserialize<List<string>>(jsonReader);

            var sqlConnection = GetConnection();

            using (sqlConnection.Lock()) {
                foreach (var t in x) {
                    if (Type.GetType("commerce.DB." + t) != null) {
                        sqlConnection.ExecuteNonQuery("UPDATE " + t);
                    }
                }
            }
        }

        /// <summary>
        /// Expects an outer array whose first element is a header list, followed by one array per
        /// row, with the primary key GUID text at index 0. The loop ends at the EndArray token at
        /// depth 0, which closes the outer array.
        /// </summary>
        static void decodeQuery(string tabela, JsonTextReader jsonReader)
        {
            var serializer = new JsonSerializer();

            jsonReader.Read(); // Identificação do array de uso do método 
            var headers = serializer.Deserialize<List<string>>(jsonReader);

            // Substring(1) drops the leading '#'.
            var type = Type.GetType("commerce.DB." + tabela.Substring(1));
            // For an unknown type, every token is still read up to the outer array's end, so the
            // reader is left just after this table.
            if (type == null) {
                while (jsonReader.Read()) {
                    if (jsonReader.TokenType == JsonToken.EndArray && jsonReader.Depth == 0) {
                        break;
                    }
                    switch (jsonReader.TokenType) {
                        case JsonToken.StartArray:
                            break;
                    }
                }
            } else {
                var sqlConnection = GetConnection();
                using (sqlConnection.Lock()) {
                    sqlConnection.SetTrace(false);
                    // All deletes for the table share one transaction, committed after the outer
                    // array closes.
                    sqlConnection.BeginTransaction();
                    while (jsonReader.Read()) {
                        if (jsonReader.TokenType == JsonToken.EndArray && jsonReader.Depth == 0) {
                            break;
                        }

                        switch (jsonReader.TokenType) {
                            case JsonToken.StartArray:
                                // Only the primary key is set on the new object; that is all
                                // Delete receives. The cast throws InvalidCastException for a type
                                // that is not a SQLiteObject.
                                SQLiteObject obj = (SQLiteObject)Activator.CreateInstance(type);
                                var row = serializer.Deserialize<List<object>>(jsonReader);
                                obj.PrimaryKey = new Guid((string)row[0]);
                                // Stops as soon as DropDatabase clears the flag; the Commit below
                                // is not reached.
                                if (!IsLoaded) {
                                    return;
                                }
                                sqlConnection.Delete(obj, false);
                                break;
                        }
                    }
                    sqlConnection.Commit();
                }
            }
        }

#region parseTabela
        /// <summary>
        /// Same stream shape as decodeQuery: a header list of column names, then row arrays aligned
        /// to it by index. Each row becomes an entity built through reflection, and rows are
        /// written in batches inside one transaction.
        /// </summary>
        static void parseTabela(string tabela, JsonTextReader jsonReader)
        {
            var serializer = new JsonSerializer();

            jsonReader.Read(); // Identificação do array de uso do método 
            var headers = serializer.Deserialize<List<string>>(jsonReader);

            if (headers == null)
                return;

            var type = Type.GetType("commerce.DB." + tabela);
            if (type == null)
                return;

            // A header that matches a property name maps to it directly. When a header does not
            // match, every property with a ColumnAttribute is added under the attribute's name.
            // For headers ["ID","nome"], with properties A [Column("nome")] and B [Column("x")],
            // the entries are ID, nome→A and x→B. The x entry is later skipped because x is not a
            // header.
            List<KeyValuePair<string, PropertyInfo>> properties = new List<KeyValuePair<string, PropertyInfo>>();
            var Propers = type.GetRuntimeProperties();
            foreach(var header in headers) {
                var prop = type.GetRuntimeProperty(header);
                if(prop != null) {
                    properties.Add(new KeyValuePair<string, PropertyInfo>(header, prop));
                } else {
                    foreach(var xprop in Propers) {
                        var attr = xprop.GetCustomAttribute<ColumnAttribute>();
                        if(attr != null) {
                            properties.Add(new KeyValuePair<string, PropertyInfo>(attr.Name, xprop));
                        }
                    }
                }
            }

            // Builds a List of the entity type through reflection and uses it through the
            // non-generic IList, so the batch can be passed to InsertAllOrReplace.
            var genList = typeof(List<>).MakeGenericType(type);
            IList lista = (IList)Activator.CreateInstance(genList);
            var sqlConnection = GetConnection();
            using (sqlConnection.Lock()) {
                sqlConnection.SetTrace(false);
                sqlConnection.BeginTransaction();
                while (jsonReader.Read()) {
                    if (jsonReader.TokenType == JsonToken.EndArray && jsonReader.Depth == 0) {
                        break;
                    }

                    switch (jsonReader.TokenType) {
                        case JsonToken.StartArray:
                            SQLiteObject obj = (SQLiteObject)Activator.CreateInstance(type);
                            // Every imported object starts as Normal before its values are filled
                            // in.
                            obj.__ATTRIB__ = SQLiteObject.enuAttrib.Normal;
                            var row = serializer.Deserialize<List<object>>(jsonReader);
                            foreach(var property in properties) {
                                // Null cells and keys missing from headers are skipped, which
                                // leaves the property at its default.
                                if (headers.Contains(property.Key) && row[headers.IndexOf(property.Key)] != null) {
                                    // A "<GUID_EMPTY>" cell leaves short, int, long, bool and
                                    // TimeSpan properties at their defaults. For other types it
                                    // falls through: a Guid property fails TryParse, the failure
                                    // is logged, and the property stays unset.
                                    if (row[headers.IndexOf(property.Key)].ToString() == "<GUID_EMPTY>" && (property.Value.PropertyType == typeof(short) || property.Value.PropertyType == typeof(int) || property.Value.PropertyType == typeof(long) || property.Value.PropertyType == typeof(bool) || property.Value.PropertyType == typeof(TimeSpan))) {
                                        continue;
                                    } else if (property.Value.PropertyType == typeof(Guid)) {
                                        Guid g;
                                        if (Guid.TryParse(row[headers.IndexOf(property.Key)].ToString(), out g)) {
                                            property.Value.SetValue(obj, Convert.ChangeType(g, property.Value.PropertyType));
                                            continue;
                                        } else {
                                            Log.AppendLog("Guid was not returned from the server (" + property.Key + ", " + row[headers.IndexOf(property.Key)] + "). Ignoring...", "Database.cs", "Startup", 652);
                                        }
                                    } else if (property.Value.PropertyType == typeof(TimeSpan)) {
                                        TimeSpan t;
                                        if (TimeSpan.TryParse(row[headers.IndexOf(property.Key)].ToString(), out t)) {
                                            property.Value.SetValue(obj, Convert.ChangeType(t, property.Value.PropertyType));
                                            continue;
                                        } else {
                                            Log.AppendLog("TimeSpan was not returned from the server (" + property.Key + ", " + row[headers.IndexOf(property.Key)] + "). Ignoring...", "Database.cs", "Startup", 664);
                                        }
                                    } else if (property.Value.PropertyType == typeof(UInt32)) {
                                        long u;
                                        if (long.TryParse(row[headers.IndexOf(property.Key)].ToString(), out u)) {
                                            // A negative value is shifted by 2^32, so -1 becomes
                                            // 4294967295. A value above uint.MaxValue, or one
                                            // still negative after the shift, such as -4294967297,
                                            // throws OverflowException; it is logged and the
                                            // property is left unset.
                                            if (u < 0) {
                                                u += uint.MaxValue + 1L;
                                            }
                                            try {
                                                var uu = Convert.ToUInt32(u);
                                                property.Value.SetValue(obj, Convert.ChangeType(uu, property.Value.PropertyType));
                                                continue;
                                            } catch (OverflowException) {
                                                Log.AppendLog("UInt32 could not be generated (" + property.Key + ", " + u + "). Overflow exception detected...", "Database.cs", "Startup", 685);
                                            }
                                        } else {
                                            Log.AppendLog("UInt32 was not returned from the server (" + property.Key + ", " + row[headers.IndexOf(property.Key)] + "). Ignoring...", "Database.cs", "Startup", 691);
                                        }
                                    } else if (property.Value.PropertyType == typeof(byte[])) {
                                        // Invalid base64 throws FormatException. That exception is
                                        // not caught in this method, so it leaves parseTabela
                                        // before Commit.
                                        var base64EncodedBytes = Convert.FromBase64String(row[headers.IndexOf(property.Key)].ToString());
                                        property.Value.SetValue(obj, Convert.ChangeType(base64EncodedBytes, property.Value.PropertyType));
                                    } else {
                                        try {
                                            // Json.NET gives long for integer cells and double for
                                            // decimal cells. An int property holding 5 therefore
                                            // fails the first two checks and gets
                                            // Convert.ChangeType(5L, int). A conversion that
                                            // throws is logged, and the property stays at its
                                            // default.
                                            if (property.Value.PropertyType.Equals(row[headers.IndexOf(property.Key)].GetType())) { // Tipos garantidos pelo servidor, normalmente strings como descrições
                                                property.Value.SetValue(obj, row[headers.IndexOf(property.Key)]);
                                            } else if (property.Value.PropertyType.IsAssignableFrom(row[headers.IndexOf(property.Key)].GetType())) { // Não ocorre conversão
                                                property.Value.SetValue(obj, row[headers.IndexOf(property.Key)]);
                                            } else { // Forçar conversão
                                                property.Value.SetValue(obj, Convert.ChangeType(row[headers.IndexOf(property.Key)], property.Value.PropertyType));
                                            }
                                        } catch(Exception ex) {
                                            Log.AppendLog(ex.ToString(), "Database.cs", "Startup", 721);
                                            Log.AppendLog("Tipo da Propriedade " + property.Value.PropertyType.Name + ", Propriedade (" + property.Key + ", " + row[headers.IndexOf(property.Key)] + ") não encontrada no objeto "+ tabela +"...", "Database.cs", "Startup", 722);
                                        }
                                    }
                                }
                            }

                            // For BANNER rows, a local file named after BANNER_ID under the
                            // documents folder is deleted on a task that is not awaited. The
                            // import does not wait for it, and file errors do not reach this
                            // method.
                            if (obj is BANNER) {
                                Task.Run(() => {
                                    var c = obj as BANNER;
                                    var FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Booksellers", c.BANNER_ID.ToString());

                                    if (File.Exists(FileName)) {
                                        File.Delete(FileName);
                                    }
                                });
                            }

                            lista.Add(obj);
                            
                            // Checked after the object is added. A drop ends the import with the
                            // objects still in lista unwritten and the transaction uncommitted.
                            if (!IsLoaded)
                                return;

                            // Flushes once the list holds 101 objects. For 250 rows, that means
                            // writes at 101 and 202, with the last 48 written after the loop. If a
                            // batch fails, it is logged and not cleared, so its rows are tried
                            // again with the next write.
                            if (lista.Count > 100) {
                                try {
                                    sqlConnection.InsertAllOrReplace(lista);
                                    lista.Clear();
                                } catch (Exception ex) {
                                    Log.AppendLog(ex.ToString(), "Database.cs", "Startup", 760);
                                }
                            }
                            break;
                    }
                }
                // The final partial batch and the commit share one try block, so a failed final
                // write skips the commit, rolls the table's rows back and reaches the caller.
                try {
                    // Runs even when lista is empty, as for a table with no rows.
                    sqlConnection.InsertAllOrReplace(lista);
                    sqlConnection.Commit();
                } catch (Exception ex) {
                    Log.AppendLog(ex.ToString(), "Database.cs", "Startup", 773);
                    sqlConnection.Rollback();
                    throw;
                }
            }
        }
        #endregion
#endregion

        /// <summary>
        /// Sets AFSUSPENSO_SENT to false in the table of each SQLiteObject subclass in commerce.DB,
        /// with the value bound as a parameter. A table without that column throws; the error is
        /// logged and the remaining tables are still updated.
        /// </summary>
        internal static void ResetarAFSuspensoSentFlag()
        {
            var sql = GetConnection();
            using (sql.Lock()) {
                foreach (var t in typeof(Database).GetTypeInfo().Assembly.ExportedTypes) {
                    if (t.Namespace == "commerce.DB" && typeof(SQLiteObject).GetTypeInfo().IsAssignableFrom(t.GetTypeInfo())) {
                        try {
                            sql.Execute($"UPDATE {t.Name} SET AFSUSPENSO_SENT = ?", false);
                        } catch (Exception ex) {
                            Log.AppendError(ex, "Database.cs", "CorrectionsToV252", 885);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys are table names. Tables with no changed rows are left out, so an empty dictionary
        /// means nothing is pending. All tables are scanned under one lock, and a call before
        /// loading throws at Lock.
        /// </summary>
        public static Dictionary<string, object> GetModifiedObjects()
        {
            var modificados = new Dictionary<string, object>();
            var sql = GetConnection();
            using (sql.Lock()) {
                foreach (var t in typeof(Database).GetTypeInfo().Assembly.ExportedTypes) {
                    if (t.Namespace == "commerce.DB" && typeof(SQLiteObject).GetTypeInfo().IsAssignableFrom(t.GetTypeInfo())) {
                        var linhas = GetModifiedRows(sql, t);
                        if (linhas != null) {
                            modificados.Add(t.Name, linhas);
                        }
                    }
                }
            }
            return modificados;
        }

        /// <summary>
        /// Returns null when nothing changed. Otherwise the first element is a header list of
        /// "Name:FullTypeName" strings, such as "NOME:System.String", and each following element is
        /// one row's values in the same order. Properties marked Ignore are excluded.
        /// </summary>
        static object GetModifiedRows(SQLiteConnectionWithLock sql, Type type)
        {
            // __ATTRIB__ not equal to 0 (Normal) marks a row as changed locally. Rows imported from the server
            // are written as Normal.
            var objetos = sql.Query(sql.GetMapping(type), "SELECT * FROM " + type.Name + " WHERE __ATTRIB__ <> 0");
            if (objetos.Count == 0) {
                return null;
            }

            var linhas = new List<object>();
            var headers = new List<string>();
            foreach (var prop in type.GetRuntimeProperties()) {
                if (prop.GetCustomAttribute<IgnoreAttribute>() == null) {
                    headers.Add(prop.Name + ":" + prop.PropertyType.ToString());
                }
            }
            linhas.Add(headers);

            foreach (var obj in objetos) {
                var valores = new List<object>();
                foreach (var header in headers) {
                    try {
                        // Only the name part of the header is used to find the property. If
                        // reading a value throws, that value is skipped silently, and the row's
                        // list ends up one shorter than the header list.
                        var prop = type.GetRuntimeProperty(header.Split(':')[0]);
                        if (prop.GetCustomAttribute<IgnoreAttribute>() != null) {
                            continue;
                        }
                        valores.Add(prop.GetValue(obj));
                    } catch (Exception) {
                    }
                }
                linhas.Add(valores);
            }

            return linhas;
        }
    }
}
