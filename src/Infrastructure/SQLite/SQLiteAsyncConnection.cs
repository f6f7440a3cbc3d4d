/*
 * Wraps a sqlite-net SQLiteConnectionWithLock, obtained from the supplied function on every call.
 * Each operation goes through RunAsync on a pool thread while it holds the connection's lock.
 * AsyncTableQuery only records how to build a TableQuery. The query is built and run inside that
 * same locked call when ToListAsync, CountAsync or FirstOrDefaultAsync runs. Calls from different
 * threads therefore take turns on the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace commerce.Infrastructure.SQLite
{
	/// <summary>
	/// Async face of the shared SQLiteConnectionWithLock: every call runs on a pool thread under the
	/// connection's lock, through the same soft-delete rules as the synchronous calls.
	/// </summary>
	public class SQLiteAsyncConnection
	{
		readonly Func<SQLiteConnectionWithLock> getConnection;

		public SQLiteAsyncConnection(Func<SQLiteConnectionWithLock> getConnection)
		{
			this.getConnection = getConnection;
		}

		internal Task<R> RunAsync<R>(Func<SQLiteConnectionWithLock, R> f)
		{
			return Task.Run(() => {
				// The connection is fetched inside the task, so each call uses whatever
				// getConnection returns at run time.
				var conn = getConnection();
				using (conn.Lock()) {
					return f(conn);
				}
			});
		}

		public AsyncTableQuery<T> Table<T>() where T : class, new()
			=> new AsyncTableQuery<T>(this, c => c.Table<T>());

		public Task<T> FindAsync<T>(object pk) where T : class, new() => RunAsync(c => c.Find<T>(pk));

		public Task<T> FindAsync<T>(Expression<Func<T, bool>> predicate) where T : class, new() => RunAsync(c => c.Find(predicate));

		public Task<T> FindInCacheAsync<T>(object pk) where T : class, new() => RunAsync(c => c.FindInCache<T>(pk));

		public Task<List<T>> QueryAsync<T>(string query, params object[] args) where T : class, new() => RunAsync(c => c.Query<T>(query, args));

		public Task<List<object>> QueryAsync(Type type, string query, params object[] args) => RunAsync(c => c.Query(c.GetMapping(type), query, args));

		public Task<T> ExecuteScalarAsync<T>(string query, params object[] args) => RunAsync(c => c.ExecuteScalar<T>(query, args));

		public Task<int> ExecuteAsync(string query, params object[] args) => RunAsync(c => c.Execute(query, args));

		public Task<int> InsertAsync(object obj) => RunAsync(c => c.Insert(obj));

		public Task<int> UpdateAsync(object obj) => RunAsync(c => c.Update(obj));

		public Task<int> InsertOrReplaceAsync(object obj) => RunAsync(c => c.InsertOrReplace(obj));

		public Task<int> DeleteAsync(object obj) => RunAsync(c => c.Delete(obj));

		public Task<int> InsertOrReplaceAllAsync(System.Collections.IEnumerable objects) => RunAsync(c => c.InsertOrReplaceAll(objects));

		public Task<int> ExecuteNonQueryAsync(string query, params object[] args) => RunAsync(c => c.ExecuteNonQuery(query, args));

		/// <summary>
		/// The action runs inside one transaction, rolled back if it throws.
		/// </summary>
		public Task RunInTransactionAsync(Action<SQLiteConnectionWithLock> action) => RunAsync(c => { c.RunInTransaction(() => action(c)); return 0; });
	}

	/// <summary>
	/// A query over the shared connection that is built up front and run on a pool thread.
	/// </summary>
	public class AsyncTableQuery<T> where T : class, new()
	{
		readonly SQLiteAsyncConnection conn;
		readonly Func<SQLiteConnectionWithLock, TableQuery<T>> build;

		internal AsyncTableQuery(SQLiteAsyncConnection conn, Func<SQLiteConnectionWithLock, TableQuery<T>> build)
		{
			this.conn = conn;
			this.build = build;
		}

		/// <summary>
		/// Each call wraps the previous build function and returns a new query without changing
		/// this one. A base query can therefore be branched and run again.
		/// </summary>
		AsyncTableQuery<T> With(Func<TableQuery<T>, TableQuery<T>> f) => new AsyncTableQuery<T>(conn, c => f(build(c)));

		public AsyncTableQuery<T> Where(Expression<Func<T, bool>> predicate) => With(q => q.Where(predicate));

		public AsyncTableQuery<T> OrderBy<U>(Expression<Func<T, U>> key) => With(q => q.OrderBy(key));

		public AsyncTableQuery<T> OrderByDescending<U>(Expression<Func<T, U>> key) => With(q => q.OrderByDescending(key));

		public AsyncTableQuery<T> ThenBy<U>(Expression<Func<T, U>> key) => With(q => q.ThenBy(key));

		/// <summary>
		/// Example: Table&lt;ACOMP&gt;().Where(a =&gt; a.ID_CLIENTE == id).OrderByDescending(a
		/// =&gt; a.DATA) builds c.Table&lt;ACOMP&gt;().Where(...).OrderByDescending(...) on the
		/// pool thread. It then lists the rows with the newest note first.
		/// </summary>
		public Task<List<T>> ToListAsync() => conn.RunAsync(c => build(c).ToList());

		public Task<int> CountAsync() => conn.RunAsync(c => build(c).Count());

		public Task<T> FirstOrDefaultAsync() => conn.RunAsync(c => build(c).FirstOrDefault());
	}
}
