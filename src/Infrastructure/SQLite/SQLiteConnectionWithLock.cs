/*
 * Extends the sqlite-net connection with soft deletion, a state-driven save path and a lookup
 * cache. For SQLiteObject types, Table and Find skip rows marked Removed, Delete marks rows
 * Removed unless purging, and InsertOrReplace tries update-then-insert for New objects. A static
 * cache shared by every connection keys loaded objects by type and primary key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using aka;
using SQLite;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace commerce.Infrastructure.SQLite
{
	public class SQLiteConnectionWithLock : SQLiteConnection
	{
		/// <summary>
		/// Taken by Lock; it is separate from _DBWriteLock, so holding one never blocks code
		/// waiting on the other.
		/// </summary>
		readonly object _lock = new object();
		private object _DBWriteLock = new object();

	    /// <summary>
	    /// Rebuilds the connection string with the given open flags, keeping its path, tick-based
	    /// date setting and key.
	    /// </summary>
	    public SQLiteConnectionWithLock(SQLiteConnectionString connectionString,
	        SQLiteOpenFlags openFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create)
	        : base(new SQLiteConnectionString(connectionString.DatabasePath, openFlags, connectionString.StoreDateTimeAsTicks, connectionString.Key))
	    {
	    }

	    public new TableQuery<T> Table<T>() where T : class, new()
		{
			if (typeof(SQLiteObject).GetTypeInfo().IsAssignableFrom(typeof(T).GetTypeInfo()))
			{
				var param = Expression.Parameter(typeof(T));
				var propdel = Expression.Property(param, bje.D());
				var con = Expression.Constant(SQLiteObject.enuAttrib.Removed);
				// Builds x => x.<property named by bje.D()> != Removed as an expression tree, so
				// TableQuery translates the filter into SQL.
				var pred = Expression.Lambda<Func<T, bool>>(Expression.NotEqual(propdel, con), new[] { param });

				return base.Table<T>().Where(pred);
			}
			return base.Table<T>();
		}

		public bool TableExists(Type t)
		{
			string q = bje.d() + t.Name + bje.E();
			return !string.IsNullOrEmpty(ExecuteScalar<string>(q));
		}

		public bool TableExists<T>()
		{
			return TableExists(typeof(T));
		}

		/// <summary>
		/// Static and keyed by entity type plus primary key, so equal keys of different types do
		/// not collide.
		/// </summary>
		static Dictionary<Tuple<Type, object>, object> f_Cache = new Dictionary<Tuple<Type, object>, object>();
		public static void ClearFindCache()
		{
			lock (f_Cache)
				f_Cache.Clear();
		}

		/// <summary>
		/// Caches every non-removed row of T; an entry already present for a key is kept, not
		/// replaced.
		/// </summary>
		public void CacheTable<T>() where T : class, new()
		{
			foreach (var o in Table<T>())
			{
				lock (f_Cache)
				if (!f_Cache.ContainsKey(new Tuple<Type, object>(typeof(T), (o as SQLiteObject).PrimaryKey)))
				{
					f_Cache.Add(new Tuple<Type, object>(typeof(T), (o as SQLiteObject).PrimaryKey), o);
				}
			}
		}

        /// <summary>
        /// Queries the database on a miss and caches only non-null results, so a missing row is
        /// looked up again next time; the lock is held across the query.
        /// </summary>
        public T FindInCache<T>(object pk) where T : class, new()
		{
			
			lock (f_Cache)
			if (f_Cache.ContainsKey(new Tuple<Type, object>(typeof(T), pk)))
			{
				return (T)f_Cache[new Tuple<Type, object>(typeof(T), pk)];
			}
			else
			{
                T newobj = Find<T>(pk);
				if (newobj != null)
				{
					f_Cache.Add(new Tuple<Type, object>(typeof(T), pk), newobj);
				}
				return newobj;
			}

		}

		public T FindOrCreate<T>(object pk) where T : SQLiteObject, new()
		{

			var obj = Find<T>(pk);
			// pk is cast to Guid only when no row matches, throwing if it is not one; Guid.Empty
			// yields null, any other key an unsaved instance.
			if (obj == null && (Guid)pk != Guid.Empty)
			{
				obj = new T();
                obj.PrimaryKey = (Guid)pk;
			}
			return obj;
		}

	    public new T Find<T>(Expression<Func<T, bool>> predicate) where T : class, new()
		{
			if (typeof(SQLiteObject).GetTypeInfo().IsAssignableFrom(typeof(T).GetTypeInfo()))
			{
				var param = Expression.Parameter(typeof(T));
				var propdel = Expression.Property(param, bje.D());
				var con = Expression.Constant(SQLiteObject.enuAttrib.Removed);
				// Joins the Removed filter and the caller's predicate with AndAlso, reusing the
				// predicate's parameter.
				var compdel = Expression.Lambda<Func<T, bool>>(Expression.AndAlso(Expression.Lambda<Func<T, bool>>(Expression.NotEqual(propdel, con), new[] { param }).Body, predicate.Body), predicate.Parameters[0]);
                return base.Find(compdel);
			}
			return base.Find(predicate);
		}



		public new int Update(object obj)
		{
			var so = obj as SQLiteObject;
			// Only Normal becomes Modified; New and Removed keep their state, so a New object is
			// still treated as unsaved by InsertOrReplace.
			if (so.__ATTRIB__ == SQLiteObject.enuAttrib.Normal)
			{
				so.__ATTRIB__ = SQLiteObject.enuAttrib.Modified;
			}
			return base.Update(obj);
		}

		public int InsertOrReplace(object obj)
		{
			var so = ((SQLiteObject)obj);
			so.GeneratePrimaryKey();
			
			if (so.__ATTRIB__ == SQLiteObject.enuAttrib.New)
			{
				// A New object may already have a row, so an update comes first and an insert only
				// when no row was affected; base.Update leaves the state New.
				int returnInt = base.Update(obj);

				if (returnInt == 0)
				{
					// find fails also if marked as deleted.
					returnInt = base.Insert(obj);
				}

				return returnInt;
			}
			else
			{
				return Update(obj);
			}
		}


		/// <summary>
		/// Deletes the row when purging or when the object is New; otherwise marks it Removed and
		/// saves it, so Table and Find hide it.
		/// </summary>
		public int Delete(object obj, bool purge = false)
		{
			
			// always purge new objects.
			if (purge || (obj as SQLiteObject).__ATTRIB__ == SQLiteObject.enuAttrib.New)
			{
				return base.Delete(obj);
			}
			else
			{
				(obj as SQLiteObject).__ATTRIB__ = SQLiteObject.enuAttrib.Removed;
				return base.Update(obj);
			}
		}

		public int Insert(object obj)
		{
			var so = obj as SQLiteObject;
			so.GeneratePrimaryKey();
			return base.Insert(obj);
		}

		public int InsertOrReplaceAll(IEnumerable objects)
		{
			int count = 0;

				foreach (SQLiteObject s in objects)
				{
					count += InsertOrReplace(s);
				}

			return count;
		}

		public int DeleteAll(Type t)
		{
			TableMapping map = GetMapping(t);

			var query = string.Format(bje.my(), map.TableName);
			return Execute(query);
		}

        public int DeleteAll(IEnumerable objects, bool purge = false)
		{
			int count = 0;

                foreach (SQLiteObject s in objects)
				{
					count += Delete(s, purge);
				}

			return count;
		}

		public int ExecuteNonQuery(string query, params object[] args)
		{
			var cmd = CreateCommand(query, args);

			int iResult = 0;
				iResult = cmd.ExecuteNonQuery();
			return (iResult);
		}

		/// <summary>
		/// Drops the table.
		/// </summary>
		public int DropTable(Type t)
		{
			TableMapping map = GetMapping(t);

			var query = string.Format(bje.mZ(), map.TableName);
			return Execute(query);
		}

		public void MigrateTable(Type tableType)
		{
			var map = GetMapping(tableType);

			var existingCols = GetTableInfo(map.TableName);

			// Finds a SQLiteConnection method by reflection, taking the first name match, and
			// invokes it with the mapping and current columns.
			new List<MethodInfo>(typeof(SQLiteConnection).GetRuntimeMethods()).Where(c => c.Name == bje.abe()).FirstOrDefault().Invoke(this, new object[] { map, existingCols });
		}

		/// <summary>
		/// Returns true once any mapped column is absent, compared case-insensitively: mapped Id,
		/// Name against table column ID gives true because Name is missing. Extra table columns
		/// never count.
		/// </summary>
		public bool TableNeedsMigration(Type t)
		{
			var map = GetMapping(t);

			var existingCols = GetTableInfo(map.TableName);

			foreach (var p in map.Columns)
			{
				var found = false;
				foreach (var c in existingCols)
				{
					found = (string.Compare(p.Name, c.Name, StringComparison.OrdinalIgnoreCase) == 0);
					if (found)
						break;
				}
				if (!found)
				{
					return (true);
				}
			}

			return (false);
		}

		public void SetTrace(bool b)
		{
		}

		/// <summary>
		/// Locks per item rather than for the whole loop and calls base.InsertOrReplace directly,
		/// skipping key generation and state handling.
		/// </summary>
		internal int InsertAllOrReplace(IEnumerable c)
		{
				int count = 0;
				foreach (object str in c)
				{
					lock (_DBWriteLock)
						count += base.InsertOrReplace(str);
				}
				return count;
		}

		public int InternalInsertOrReplace(object obj)
		{
				lock (_DBWriteLock)
				{
					try
					{
						return base.InsertOrReplace(obj);
					}
					catch (SQLiteException e)
					{
						// One specific message also writes a file to the Documents folder; every
						// SQLiteException is rethrown.
						if (e.Message == bje.F())
						{
							File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), bje.f()), bje.G());
						}
						throw (e);
					}
				}
		}

        /// <summary>
        /// The returned object holds _lock until disposed; it waits up to three minutes, then
        /// throws naming the last recorded holder and this caller.
        /// </summary>
        public IDisposable Lock([CallerMemberName] string CallerName = null)
        {
            return (new AutoLock(_lock, CallerName));
        }

        private class AutoLock : IDisposable
        {
            private readonly object _LockPoint = null;
            private bool _Taken;
            /// <summary>
            /// Static, so it records the last caller to acquire any AutoLock on any connection.
            /// </summary>
            private static string _LockReason;

            public AutoLock(object lockPoint, string CallerName)
            {
                _LockPoint = lockPoint;
                Monitor.TryEnter(_LockPoint, TimeSpan.FromMinutes(3), ref _Taken);
                if (_Taken)
                {
                    _LockReason = CallerName;
                }
                else
                {
                    throw new Exception(string.Format(bje.abE(), _LockReason, CallerName));
                }
            }

            public void Dispose()
            {
                if (_Taken)
                {
                    Monitor.Exit(_LockPoint);
                }
            }
        }
    }
}
