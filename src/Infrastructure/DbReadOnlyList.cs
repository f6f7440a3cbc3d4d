/*
 * Exposes a SQLite table, or a raw SQL query, as a read-only list that counts its matching rows
 * once and then fetches rows in pages as they are indexed. Where, OrderBy, ThenBy and Query each
 * return a clone that carries the accumulated filter, orderings or SQL fragments, so the source
 * list keeps its own definition. The first access to Count, the indexer or HasMoreItems runs
 * _ensurePopulated, which fixes the count and creates an empty backing list. Raw SQL set through
 * Query takes precedence over the expression filter and orderings whenever the stored FROM text is
 * non-empty.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Syncfusion.Data;
using SQLite;
using commerce.Infrastructure.SQLite;

namespace commerce.Infrastructure
{
    /// <summary>
    /// The count and the loaded rows are cached for the life of an instance. A clone starts
    /// unpopulated because Clone copies neither _backingData nor _count.
    /// </summary>
    public class DbReadOnlyList<T> : ISupportIncrementalLoading, ICollection, IEnumerable, ICollection<T>, IEnumerable<T>, IReadOnlyList<T>, IReadOnlyCollection<T> where T : class, new()
    {
        /// <summary>
        /// Set once by _ensurePopulated. Indexes at or beyond it have no row to load.
        /// </summary>
        private int _count;
        /// <summary>
        /// Null until the first populate. Afterwards it holds the rows loaded so far, in query
        /// order, always as a prefix of the result, so its Count is the OFFSET of the next page.
        /// </summary>
        private IList<T> _backingData;
        /// <summary>
        /// Sort keys in the order they were added. The table-query branch of the indexer applies
        /// them in that order.
        /// </summary>
        private List<ColumnOrder> _ColumnOrders;
        /// <summary>
        /// The bodies of every predicate passed to Where, joined with AndAlso.
        /// </summary>
        private Expression _whereExpr;
        private string _selectStatement;
        private string _fromStatement;
        /// <summary>
        /// Where-clause text placed after the FROM text in both the count query and the page query.
        /// </summary>
        private string _fromStatementBase;
        private string _orderByStatement;
        private string _orderByStatementFrom;
        /// <summary>
        /// Positional parameters bound to both the count query and the page query. They grow with
        /// each Query call, so later where text binds its values after earlier ones.
        /// </summary>
        private object[] _statementParams;
        /// <summary>
        /// When set, counting uses COUNT(distinct column) and paging groups by that column.
        /// </summary>
        private string _aggregatorColumn;
        private string _tableName;

        private List<ColumnOrder> _orderings
        {
            get { return _ColumnOrders; }
            set { _ColumnOrders = value; }
        }

        public DbReadOnlyList()
        {
            // The table name comes from the Table attribute when present, otherwise from the type
            // name. The FROM list is the one Query is given, so the base holds only the where clause.
            var tableAttribute = typeof(T).GetTypeInfo().GetCustomAttributes<TableAttribute>().FirstOrDefault();
            _tableName = tableAttribute != null ? tableAttribute.Name : typeof(T).Name;
            _fromStatementBase = string.Empty;
        }

        /// <summary>
        /// Runs the count once per instance under the connection lock, then allocates an empty
        /// backing list. No rows are fetched here.
        /// </summary>
        private void _ensurePopulated()
        {
            // A non-null backing list means the count is already known, so later calls skip the
            // database.
            if (_backingData != null)
            {
                return;
            }

            var db = Util.Database.GetConnection(false);

            using (db.Lock("_ensurePopulated"))
            {
                if (!string.IsNullOrEmpty(_fromStatement))
                {
                    if (string.IsNullOrEmpty(_aggregatorColumn))
                    {
                        // Joins COUNT(*), the FROM text and the where text with spaces, binding
                        // the same parameters as the page query.
                        var query = string.Join(" ", new[] { "SELECT COUNT(*)", _fromStatement, _fromStatementBase });
                        _count = db.ExecuteScalar<int>(query, _statementParams);
                    }
                    else
                    {
                        var query = String.Format("SELECT COUNT(distinct {0}) {1} {2}", _aggregatorColumn, _fromStatement, _fromStatementBase);
                        _count = db.ExecuteScalar<int>(query, _statementParams);
                    }
                }
                else
                {
                    var query = db.Table<T>();

                    if (_whereExpr != null)
                    {
                        // Wraps the stored body in a one-parameter lambda so it can be applied
                        // through sqlite-net's Where.
                        ParameterExpression xpl = Expression.Parameter(typeof(T));
                        var predicate = Expression.Lambda<Func<T, bool>>(_whereExpr, xpl);
                        query = query.Where(predicate);
                    }

                    _count = query.Count();
                }
            }

            // The count sets only the capacity. The list's own Count stays zero until the indexer
            // loads pages.
            _backingData = new List<T>(_count);
        }

        public int Count
        {
            get
            {
                _ensurePopulated();
                return _count;
            }
        }

        #region this[int index]

        /// <summary>
        /// A miss fetches rows from the current end of the backing list up to the index, at least
        /// 50 at a time, and appends them so earlier positions stay valid. Example: with 10 rows
        /// loaded, index 99 fetches 90 rows at OFFSET 10, while index 12 fetches 50.
        /// </summary>
        public T this[int index]
        {
            get
            {
                _ensurePopulated();

                if (_backingData.Count < (index + 1))
                {
                    int extra = ((index + 1) - _backingData.Count);
                    // A page holds at least 50 rows, so indexing one step at a time does not run
                    // one query per row.
                    extra = extra < 50 ? 50 : extra;

                    var db = Util.Database.GetConnection(false);

                    using (db.Lock("Load_extra"))
                    {
                        if (!string.IsNullOrEmpty(_fromStatement))
                        {
                            string query;

                            if (string.IsNullOrEmpty(_aggregatorColumn))
                            {
                                // LIMIT is the page size and OFFSET is the number of rows already
                                // held, so pages join up only if the ORDER BY text yields the same
                                // order on every run.
                                query = String.Format("{0} {1} {2} {3} LIMIT {4} OFFSET {5}",
                                    _selectStatement, _fromStatement, _fromStatementBase, _orderByStatement, extra, _backingData.Count);
                            }
                            else
                            {
                                // One row per value of the aggregator column, as the count counts them.
                                query = String.Format("{0} {1} {2} GROUP BY {8} {3} LIMIT {4} OFFSET {5}",
                                    _selectStatement, _fromStatement, _fromStatementBase, _orderByStatement, extra, _backingData.Count, _tableName, _orderByStatementFrom, _aggregatorColumn);
                            }

                            foreach (var t in db.Query<T>(query, _statementParams))
                            {
                                _backingData.Add(t);
                            }
                        }
                        else
                        {
                            var query = db.Table<T>();

                            if (_whereExpr != null)
                            {
                                ParameterExpression xpl = Expression.Parameter(typeof(T));
                                var predicate = Expression.Lambda<Func<T, bool>>(_whereExpr, xpl);
                                query = query.Where(predicate);
                            }

                            // Orderings are applied in the order they were added, so the first key
                            // stored sorts first.
                            if (_orderings != null)
                            {
                                foreach (var order in _orderings)
                                {
                                    ParameterExpression xpl = Expression.Parameter(typeof(T));

                                    var prop = Expression.Property(xpl, order.ColumnName);
                                    // Boxing to object lets keys of any property type share one
                                    // Func<T, object> signature.
                                    Expression converted = Expression.Convert(prop, typeof(object));

                                    var lambda = Expression.Lambda<Func<T, object>>(converted, xpl);

                                    if (order.Ascending)
                                    {
                                        query = query.OrderBy(lambda);
                                    }
                                    else
                                    {
                                        query = query.OrderByDescending(lambda);
                                    }
                                }
                            }

                            // Skip and Take play the same role as OFFSET and LIMIT in the raw-SQL
                            // branch.
                            foreach (var t in query.Skip(_backingData.Count).Take(extra))
                            {
                                _backingData.Add(t);
                            }
                        }
                    }
                }

                // If the query returned fewer rows than requested, an index past the loaded rows
                // makes the List indexer throw ArgumentOutOfRangeException.
                return _backingData[index];
            }
        }

        #endregion

        #region IReadOnlyCollection

        /// <summary>
        /// Reads Count on each step and goes through the indexer, so a full enumeration loads every
        /// row in pages of at least 50.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        #endregion

        #region IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        #endregion

        #region ISupportIncrementalLoading

        /// <summary>
        /// True while the loaded prefix is shorter than the stored count. Rows are loaded only
        /// through the indexer.
        /// </summary>
        public bool HasMoreItems
        {
            get
            {
                _ensurePopulated();
                return (_backingData.Count < Count);
            }
        }

        public void LoadMoreItemsAsync(uint count)
        {
        }

        #endregion

        #region ICollection

        public bool IsReadOnly
        {
            get { return true; }
        }

        public void Add(T item)
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        public bool Contains(T item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The array needs Count free slots from arrayIndex onward. Otherwise the write fails with
        /// IndexOutOfRangeException after the earlier slots have been filled.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Fills the array starting at arrayIndex, which loads every row.
            for (int i = 0; i < Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public bool Remove(T item)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ICollection

        public bool IsSynchronized
        {
            get { throw new NotImplementedException(); }
        }

        public object SyncRoot
        {
            get { throw new NotImplementedException(); }
        }

        public void CopyTo(Array array, int index)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Returns a clone with raw SQL fragments, each given its Seed prefix. Where text is
        /// appended after any earlier where text, and parameters are appended after any already
        /// stored. Example: a clone holding 2 parameters that is given 3 more ends with 5, the new
        /// ones at indexes 2 to 4.
        /// </summary>
        public DbReadOnlyList<T> Query(string selectStatement, string fromStatement, string whereStatement, string orderByStatement, string orderByStatementFrom, string aggregatorColumn, params object[] statementParams)
        {
            var clone = Clone<T>();
            // SELECT and FROM text replace any earlier values rather than adding to them.
            clone._selectStatement = Seed.SelectPrefix + selectStatement;
            clone._fromStatement = Seed.FromPrefix + fromStatement;
            clone._aggregatorColumn = aggregatorColumn;

            if (!string.IsNullOrEmpty(whereStatement))
            {
                clone._fromStatementBase = clone._fromStatementBase + Seed.WherePrefix + whereStatement + Seed.WhereSuffix;
            }

            if (!string.IsNullOrEmpty(orderByStatement))
            {
                // ORDER BY text also replaces any earlier value when a new one is given.
                clone._orderByStatement = Seed.OrderByPrefix + orderByStatement;
            }

            if (!string.IsNullOrEmpty(orderByStatementFrom))
            {
                clone._orderByStatementFrom = clone._orderByStatementFrom + " " + orderByStatementFrom;
            }

            if (clone._statementParams == null)
            {
                // With no earlier parameters, the clone keeps the caller's params array itself.
                clone._statementParams = statementParams;
            }
            else
            {
                var arretsize = clone._statementParams.Length;
                // When new parameters are given, Resize allocates a larger array, so the source
                // list's array is left as it was.
                Array.Resize<object>(ref clone._statementParams, (arretsize + statementParams.Length));
                Array.Copy(statementParams, 0, clone._statementParams, arretsize, statementParams.Length);
            }

            return clone;
        }

        #region Ordering

        /// <summary>
        /// Builds x =&gt; (object)x.fieldName and passes it to _orderBy. Expression.Property throws
        /// ArgumentException when T has no property of that name.
        /// </summary>
        public DbReadOnlyList<T> OrderBy(string fieldName)
        {
            ParameterExpression xpl = Expression.Parameter(typeof(T));

            var prop = Expression.Property(xpl, fieldName);
            Expression converted = Expression.Convert(prop, typeof(object));

            var lambda = Expression.Lambda<Func<T, object>>(converted, xpl);

            return _orderBy(lambda, true);
        }

        public DbReadOnlyList<T> OrderByDescending(string fieldName)
        {
            ParameterExpression xpl = Expression.Parameter(typeof(T));

            var prop = Expression.Property(xpl, fieldName);
            Expression converted = Expression.Convert(prop, typeof(object));

            var lambda = Expression.Lambda<Func<T, object>>(converted, xpl);

            return _orderBy(lambda, false);
        }

        /// <summary>
        /// OrderBy and ThenBy both append a key to the stored list, so a second OrderBy adds a
        /// secondary key rather than replacing the first.
        /// </summary>
        public DbReadOnlyList<T> ThenBy(string fieldName)
        {
            ParameterExpression xpl = Expression.Parameter(typeof(T));

            var prop = Expression.Property(xpl, fieldName);
            Expression converted = Expression.Convert(prop, typeof(object));

            var lambda = Expression.Lambda<Func<T, object>>(converted, xpl);

            return _orderBy(lambda, true);
        }

        public DbReadOnlyList<T> ThenByDescending(string fieldName)
        {
            ParameterExpression xpl = Expression.Parameter(typeof(T));

            var prop = Expression.Property(xpl, fieldName);
            Expression converted = Expression.Convert(prop, typeof(object));

            var lambda = Expression.Lambda<Func<T, object>>(converted, xpl);

            return _orderBy(lambda, false);
        }

        public DbReadOnlyList<T> OrderBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return _orderBy<U>(orderExpr, true);
        }

        public DbReadOnlyList<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return _orderBy<U>(orderExpr, false);
        }

        public DbReadOnlyList<T> ThenBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return _orderBy<U>(orderExpr, true);
        }

        public DbReadOnlyList<T> ThenByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return _orderBy<U>(orderExpr, false);
        }

        /// <summary>
        /// Accepts a lambda whose body is a member of the lambda parameter, either directly or
        /// under a Convert, and records that member's name. Example: x =&gt; x.Price stores Price,
        /// and x =&gt; (object)x.Price unwraps the Convert to store Price. Nested members such as
        /// x.A.B, and computed keys, throw NotSupportedException.
        /// </summary>
        private DbReadOnlyList<T> _orderBy<TKey>(Expression<Func<T, TKey>> orderExpr, bool ascending)
        {
            if (orderExpr.NodeType == ExpressionType.Lambda)
            {
                LambdaExpression lambda = orderExpr;
                MemberExpression mexpr = null;

                var ue = lambda.Body as UnaryExpression;

                if (ue != null)
                {
                    if (ue.NodeType == ExpressionType.Convert)
                    {
                        mexpr = ue.Operand as MemberExpression;
                    }
                }
                else
                {
                    mexpr = lambda.Body as MemberExpression;
                }

                if ((mexpr != null) && (mexpr.Expression.NodeType == ExpressionType.Parameter))
                {
                    // The clone's orderings are a copy of the source's list, so adding to them
                    // leaves the source unchanged.
                    var clone = Clone<T>();

                    if (clone._orderings == null)
                    {
                        clone._orderings = new List<ColumnOrder>();
                    }

                    clone._orderings.Add(new ColumnOrder() { ColumnName = mexpr.Member.Name, Ascending = ascending });
                    return clone;
                }

                throw new NotSupportedException("Order By does not support: " + orderExpr);
            }

            throw new NotSupportedException("Must be a predicate");
        }

        #endregion

        #region Filtering

        /// <summary>
        /// Stores only the lambda body on a clone. Successive Where calls are combined by
        /// _addWhere, and the source's expression is left untouched.
        /// </summary>
        public DbReadOnlyList<T> Where(Expression<Func<T, bool>> predExpr)
        {
            if (predExpr == null)
            {
                throw new ArgumentNullException(Seed.PredicateArgument);
            }

            if (predExpr.NodeType != ExpressionType.Lambda)
            {
                throw new NotSupportedException("Must be a predicate");
            }

            Expression pred = predExpr.Body;

            var clone = Clone<T>();
            clone._addWhere(pred);
            return clone;
        }

        /// <summary>
        /// Example: Where(a) followed by Where(b) leaves AndAlso(a, b), so a row must match both
        /// predicates.
        /// </summary>
        private void _addWhere(Expression pred)
        {
            if (pred == null)
            {
                throw new ArgumentNullException("pred");
            }

            if (_whereExpr == null)
            {
                _whereExpr = pred;
            }
            else
            {
                _whereExpr = Expression.AndAlso(_whereExpr, pred);
            }
        }

        #endregion

        #region Joins

        public DbReadOnlyList<TResult> Join<TInner, TKey, TResult>(DbReadOnlyList<TInner> inner, 
            Expression<Func<T, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, 
            Expression<Func<T, TInner, TResult>> resultSelector) where TInner : class, new() where TResult : class, new()
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Copies the query definition but not the loaded rows or the count, so the clone queries
        /// afresh on first access. The orderings get a new list, while the other fields share
        /// references with the source. When U differs from T, the source's table name replaces the
        /// one the constructor derived from U.
        /// </summary>
        public DbReadOnlyList<U> Clone<U>() where U : class, new()
        {
            var clone = new DbReadOnlyList<U>();

            if (_orderings != null)
            {
                clone._orderings = new List<ColumnOrder>(_orderings);
            }

            clone._whereExpr = _whereExpr;
            clone._selectStatement = _selectStatement;
            clone._fromStatement = _fromStatement;
            clone._fromStatementBase = _fromStatementBase;
            clone._orderByStatement = _orderByStatement;
            clone._statementParams = _statementParams;
            clone._aggregatorColumn = _aggregatorColumn;
            clone._tableName = _tableName;

            return clone;
        }
    }
}
