/*
 * Wraps a sqlite-net connection, adds soft deletion and guards writes with a process-wide lock. A
 * connection built with WithLock enters a static monitor that is held until Dispose, and every
 * write method and BeginTransaction throws unless this instance took that lock. For types derived
 * from SQLiteObject, Table and the predicate Find leave out rows whose __ATTRIB__ is Removed, and
 * Delete marks rows Removed instead of erasing them unless purge is set or the object is still
 * New. A static find cache keyed by type and primary key is shared by all instances. Callers are
 * expected to use the object in a using block so that Dispose both closes the connection and
 * releases the monitor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;

namespace commerce
{
    public partial class DatabaseConnection : IDisposable
    {

        public void SetTrace(bool b)
        {
        }

        private String callName = String.Empty;

        /// <summary>
        /// Per-instance lock that serializes the Internal insert-or-replace calls made through this
        /// instance.
        /// </summary>
        private object writeLock = new object();

        /// <summary>
        /// Monitor.Enter blocks until any other thread's locked connection is disposed; the monitor
        /// is reentrant, so the same thread can nest locked connections. lockReleased records that
        /// this instance holds __lock.
        /// </summary>
        public DatabaseConnection(SQLiteConnection cnn, bool WithLock, string callname = "")
        {
            callName = callname;
            connection = cnn;
            if(WithLock)
            {
                lockReleased = true;
                Monitor.Enter(__lock);
            }
        }

        public TableQuery<T> Table<T>() where T : class, new()
        {
            // T is only known to be a class, so the filter x => x.__ATTRIB__ != Removed is built
            // as an expression tree at run time, and sqlite-net translates it into the SQL WHERE
            // clause.
            if(typeof(SQLiteObject).GetTypeInfo().IsAssignableFrom(typeof(T).GetTypeInfo()))
            {
                ParameterExpression p = Expression.Parameter(typeof(T));
                var propertyExp = Expression.Property(p, "__ATTRIB__");
                var constantExp = Expression.Constant(SQLiteObject.enuAttrib.Removed);
                Expression<Func<T, bool>> w = Expression.Lambda<Func<T, bool>>(Expression.NotEqual(propertyExp, constantExp), p);

                return connection.Table<T>().Where(w);
            }
            else
            {
                // Types not derived from SQLiteObject get every row, with no filter.
                return connection.Table<T>();
            }
        }

        /// <summary>
        /// Get is not filtered, so removed rows are returned; sqlite-net's Get throws when no row
        /// matches, unlike Find, which returns null.
        /// </summary>
        public T Get<T>(object pk) where T : class, new()
        {
            return connection.Get<T>(pk);
        }

        public T Get<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return connection.Get<T>(predicate);
        }

        public bool TableExists<T>()
        {
            return this.TableExists(typeof(T));
        }

        /// <summary>
        /// Compares against the CLR type name without regard to case, so a table named by a Table
        /// attribute is not matched by it; a null or empty result means false.
        /// </summary>
        public bool TableExists(System.Type t)
        {
            var query = "SELECT name FROM sqlite_master WHERE type='table' AND UPPER(name)=UPPER(?)";
            var c = this.connection.ExecuteScalar<string>(query, t.Name);
            return !String.IsNullOrEmpty(c);
        }

        /// <summary>
        /// Static, so it is one lock for every DatabaseConnection in the process.
        /// </summary>
        private static object __lock = new object();
        /// <summary>
        /// No Removed filter here, so soft-deleted rows are still found by key.
        /// </summary>
        public T Find<T>(object pk) where T : class, new()
        {
            return connection.Find<T>(pk);
        }

        /// <summary>
        /// Static and unsynchronized, shared by all instances and threads; entries stay until
        /// ClearFindCache. Each lookup builds a fresh key, so hits depend on
        /// commerce.Infrastructure.Tuple comparing its two parts by value.
        /// </summary>
        private static Dictionary<commerce.Infrastructure.Tuple<System.Type, object>, object> findCache = new Dictionary<commerce.Infrastructure.Tuple<System.Type, object>, object>();

        public static void ClearFindCache()
        {
            findCache.Clear();
        }

        /// <summary>
        /// T must derive from SQLiteObject, because otherwise the as-cast yields null and
        /// PrimaryKey throws. Keys already cached keep their old object and are not refreshed.
        /// </summary>
        public void CacheTable<T>() where T : class, new()
        {
            foreach(T t in this.Table<T>())
            {
                if(!findCache.ContainsKey(new commerce.Infrastructure.Tuple<Type, object>(typeof(T), (t as SQLiteObject).PrimaryKey)))
                {
                    findCache.Add(new commerce.Infrastructure.Tuple<System.Type, object>(typeof(T), (t as SQLiteObject).PrimaryKey), t);
                }
            }
        }

        /// <summary>
        /// On a miss it falls back to the unfiltered Find and caches non-null results. An absent
        /// key is never cached, so it queries again on every call. Every caller receives the same
        /// cached instance, so changes made to it are seen by later callers.
        /// </summary>
        public T FindInCache<T>(object pk) where T : class, new()
        {
            if(findCache.ContainsKey(new commerce.Infrastructure.Tuple<System.Type, object>(typeof(T), pk)))
            {
                return (T)findCache[new commerce.Infrastructure.Tuple<System.Type, object>(typeof(T), pk)];
            }

            T ret = Find<T>(pk);
            if(ret != null)
            {
                findCache.Add(new commerce.Infrastructure.Tuple<System.Type, object>(typeof(T), pk), ret);
            }

            return ret;
        }

        /// <summary>
        /// pk must be a boxed Guid or the cast throws. When no row is found and the key is not
        /// Guid.Empty, a new unsaved T carrying that key is returned; Guid.Empty with no row gives
        /// null. Removed rows are returned as found.
        /// </summary>
        public T FindOrCreate<T>(object pk) where T : SQLiteObject, new()
        {
            T ret = connection.Find<T>(pk);
            if(ret == null && ((Guid)(pk)) != Guid.Empty)
            {
                ret = new T();
                ret.PrimaryKey = (Guid)pk;
            }
            return ret;
        }

        public T Find<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            if(typeof(SQLiteObject).GetTypeInfo().IsAssignableFrom(typeof(T).GetTypeInfo()))
            {
                ParameterExpression p = Expression.Parameter(typeof(T));
                var propertyExp = Expression.Property(p, "__ATTRIB__");
                var constantExp = Expression.Constant(SQLiteObject.enuAttrib.Removed);
                Expression<Func<T, bool>> w = Expression.Lambda<Func<T, bool>>(Expression.NotEqual(propertyExp, constantExp), p);

                var combined = Expression.AndAlso(w.Body, predicate.Body);
                return connection.Find<T>(Expression.Lambda<Func<T, bool>>(combined, predicate.Parameters[0]));
            }
            else
            {
                // Types not derived from SQLiteObject pass the predicate to sqlite-net unchanged.
                return connection.Find<T>(predicate);
            }
        }

        /// <summary>
        /// Runs raw SQL with args bound to ? placeholders; no Removed filter is applied.
        /// </summary>
        public List<T> Query<T>(string query, params object[] args) where T : class
        {
            return connection.CreateCommand(query, args).ExecuteQuery<T>();
        }

        public int Update(object obj)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");
            // Only an attribute at the enum's default value becomes Modified; New and Removed are
            // written as they are.
            if(((SQLiteObject)obj).__ATTRIB__ == default(SQLiteObject.enuAttrib))
                ((SQLiteObject)obj).__ATTRIB__ = SQLiteObject.enuAttrib.Modified;
            return connection.Update(obj);
        }

        /// <summary>
        /// For a New object, Update runs first and Insert only when no row matched. For example, a
        /// New object whose key is not yet stored gets 0 from Update and then 1 from Insert, while
        /// one already stored is overwritten without a duplicate insert. Any other object goes
        /// through this.Update.
        /// </summary>
        public int InsertOrReplace(object obj)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");

            ((SQLiteObject)obj).GeneratePrimaryKey();

            if(((SQLiteObject)obj).__ATTRIB__ == SQLiteObject.enuAttrib.New)
            {
                int ret = connection.Update(obj);
                if(ret == 0)
                    ret = connection.Insert(obj);
                return ret;
            }
            else
            {
                return this.Update(obj);
            }
        }

        public int Delete(object obj, bool purge = false)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");

            // A New object, or a purge, is physically deleted. Otherwise the row is kept with
            // __ATTRIB__ Removed: a Modified object deleted without purge stays in the table, but
            // Table<T> no longer returns it.
            if(purge || ((SQLiteObject)obj).__ATTRIB__ == SQLiteObject.enuAttrib.New)
            {
                return connection.Delete(obj);
            }
            else
            {
                ((SQLiteObject)obj).__ATTRIB__ = SQLiteObject.enuAttrib.Removed;
                return connection.Update(obj);
            }
        }

        public int DeleteAll<T>()
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");

            // Physically deletes every row of T; there is no soft delete here.
            return connection.DeleteAll<T>();
        }

        public int DeleteAll(System.Collections.IEnumerable objects, bool purge = false)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");

            int r = 0;
            // Every item must be a SQLiteObject or the foreach cast throws. The result is the sum
            // of the per-object counts.
            foreach(SQLiteObject s in objects)
            {
                r += Delete(s, purge);
            }
            return r;
        }


        public int Insert(object obj)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");
            ((SQLiteObject)obj).GeneratePrimaryKey();
            return connection.Insert(obj);
        }

        public int InsertOrReplaceAll(System.Collections.IEnumerable objects)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");

            int r = 0;
            // Each item must be a SQLiteObject; each one goes through InsertOrReplace, so keys are
            // generated and attributes handled per object.
            foreach(SQLiteObject s in objects)
            {
                r += InsertOrReplace(s);
            }
            return r;
        }

        /// <summary>
        /// Calls sqlite-net InsertOrReplace directly, with no key generation and no __ATTRIB__
        /// handling, taking writeLock for each object.
        /// </summary>
        internal int InternalInsertOrReplaceAll(System.Collections.IEnumerable objects)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");

            int r = 0;
            foreach(object o in objects)
            {
                lock(writeLock)
                {
                    r += connection.InsertOrReplace(o);
                }
            }
            return r;
        }

        public int InternalInsertOrReplace(object obj)
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");

            lock(writeLock)
            {
                try
                {
                    return connection.InsertOrReplace(obj);
                }
                catch(SQLiteException ex)
                {
                    // For a read-only connection, a diagnostic text file is written to the
                    // Documents folder before the exception is thrown again.
                    if(ex.Message == "attempt to write a readonly database")
                    {
                        System.IO.File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "readonlydatabase.txt"), "O erro indica que o aplicativo obteve uma conexão em modo read-only com o banco de dados sqlite local para realizar uma operação de escrita.\nIsso pode ter sido causado por ser código multi thread que não foi bloqueado. No código anterior a esse arquivo deveria ter algo como using (DatabaseConnection informacoes = App.Current.Informacoes.BorrowLockedState())");
                    }

                    throw ex;
                }
            }
        }

        public void Close()
        {
            connection.Close();
        }

        public void Commit()
        {
            connection.Commit();
        }

        public CreateTableResult CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            return connection.CreateTable<T>(createFlags);
        }

        public CreateTableResult CreateTable(Type tableType, CreateFlags createFlags = CreateFlags.None)
        {
            return connection.CreateTable(tableType, createFlags);
        }

        /// <summary>
        /// Returns true when any mapped column is absent from the existing table, compared without
        /// regard to case; columns that exist only in the table do not count. For example, a
        /// mapping of Id, Name and Price against a table with ID and NAME returns true because
        /// Price is missing.
        /// </summary>
        public bool TableNeedsMigration(Type t)
        {
            var map = connection.GetMapping(t);
            var existingCols = connection.GetTableInfo(map.TableName);

            foreach(var p in map.Columns)
            {
                bool exists = false;
                foreach(var q in existingCols)
                {
                    exists = (String.Compare(p.Name, q.Name, StringComparison.OrdinalIgnoreCase) == 0);
                    if(exists)
                        break;
                }

                if(exists == false)
                    return true;
            }
            return false;
        }

        public TableMapping GetMapping(Type type, CreateFlags createFlags = CreateFlags.None)
        {
            return connection.GetMapping(type, createFlags);
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            return connection.ExecuteScalar<T>(query, args); ;
        }

        public int Execute(string query, params object[] args)
        {
            return connection.Execute(query, args);
        }

        public List<object> Query(TableMapping map, string query, params object[] args)
        {
            return connection.Query(map, query, args);
        }

        /// <summary>
        /// Transactions require the lock, like the write methods.
        /// </summary>
        public void BeginTransaction()
        {
            if(lockReleased == false)
                throw new Exception("Conexão não bloqueada");
            connection.BeginTransaction();
        }

        /// <summary>
        /// Nulling the connection keeps a second Dispose from closing it again, and clearing
        /// lockReleased keeps it from exiting the monitor twice. Monitor.Exit must run on the
        /// thread that entered, so Dispose belongs on the constructing thread.
        /// </summary>
        public void Dispose()
        {
            if(connection != null)
            {
                connection.Close();
                connection = null;
            }

            if(lockReleased)
            {
                lockReleased = false;
                Monitor.Exit(__lock);
            }
        }
    }
}
