/*
 * Lazily loaded, read-only list over a SQLite table or a hand-written SQL query, fetching rows in
 * blocks as positions are read. Where, OrderBy/ThenBy and Query never change the instance they are
 * called on: each returns a clone carrying the accumulated filter, column order and SQL fragments,
 * so a call chain builds up one query. Nothing touches the database until Count, the indexer,
 * enumeration or HasMoreItems calls PrepareQuery, which counts the matching rows once and caches
 * that count. The indexer then appends missing rows to a cached list in blocks of at least 50.
 * DataSource<T1,T2> wraps such a source and converts each row through an event.
 */
using System;
using commerce.Util;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System.Linq.Expressions;
using System.Reflection;
using commerce.Infrastructure.SQLite;
using A;
using SQLiteConnectionWithLock = commerce.Infrastructure.SQLite.SQLiteConnectionWithLock;

namespace commerce.Infrastructure
{
    public class DataSource<T> : ICollection, IEnumerable, ICollection<T>, IEnumerable<T>, IReadOnlyList<T>, IReadOnlyCollection<T> where T : class, new()
    {
        public event EventHandler<EventArgs<object>> OnPrepareQuery = delegate { };
        /// <summary>
        /// Row count set by the first PrepareQuery; null before that and never refreshed on this
        /// instance, so seeing new data needs a fresh clone.
        /// </summary>
        private int? _count;
        /// <summary>
        /// Rows loaded so far, in query order. Its being non-null is also what PrepareQuery checks
        /// to skip repeat work.
        /// </summary>
        private IList<T> _list;
        private string _tableName;
        private string _selectionStatement;
        private string _fromStatement;
        private string _whereStatement;
        /// <summary>
        /// Positional parameters for the raw SQL, in the order their placeholders appear across the
        /// FROM and WHERE fragments.
        /// </summary>
        private object[] _whereStatementParams;
        /// <summary>
        /// Where predicate bodies joined with AndAlso; read only on the table path, not when a raw
        /// FROM clause is set.
        /// </summary>
        private Expression _criterios;
        private string _orderByStatement;
        /// <summary>
        /// Columns to sort by, in the order they were added; like the predicate, read only on the
        /// table path.
        /// </summary>
        private List<ColumnOrder> _order;

        private List<ColumnOrder> Order
        {
            get { return _order; }
            set { _order = value; }
        }

        #region ctor
        public DataSource()
        {
            // The table name comes from the TableAttribute when present, otherwise from the CLR
            // type name.
            TableAttribute tableAttr = typeof(T).GetTypeInfo().GetCustomAttributes<TableAttribute>().FirstOrDefault();
            _tableName = tableAttr != null ? tableAttr.Name : typeof(T).Name;
            // Seeds the WHERE fragment from the table name; Query later appends to this text
            // rather than replacing it.
            _whereStatement = string.Format(aka.bje.mk(), _tableName, 3, 6);
        }
        #endregion

        protected virtual void PrepareQuery()
        {
            // Returns at once after the first run, so the count query runs only once per instance.
            if (_list != null)
                return;

            SQLiteConnectionWithLock conn = Database.GetConnection(false);

            // Each database read happens inside the connection's lock, so concurrent callers do
            // not interleave statements on the shared connection.
            using (conn.Lock(aka.bje.mL()))
            {
                //Contador especial de registros
                if (!string.IsNullOrEmpty(_fromStatement))
                {
                    // Raw path: the count uses the same FROM and WHERE fragments and parameters as
                    // the paging query, so Count matches the rows the indexer can reach.
                    string query = string.Join(aka.bje.gz(), new string[] { aka.bje.ml(), _fromStatement, _whereStatement });
                   
                    _count = conn.ExecuteScalar<int>(query, _whereStatementParams);
                }
                else
                {
                    var q = conn.Table<T>();
                    if (_criterios != null)
                    {
                        ParameterExpression pe = Expression.Parameter(typeof(T));
                        // Wraps the stored predicate body back into a lambda over T so the typed
                        // query can filter with it.
                        var comparisonPredicate = Expression.Lambda<Func<T, bool>>(_criterios, pe);
                        q = q.Where(comparisonPredicate);
                    }
                    _count = q.Count();
                }
            }
            // Both branches set _count, so Value is safe here; the list is preallocated to the
            // full count but filled only on demand.
            _list = new List<T>(_count.Value);

                // Raised once, after the first count, with null event args; DataSource<T1,T2>
                // relays it as its own event.
                OnPrepareQuery?.Invoke(this, null);
        }

        /// <summary>
        /// Returns the row at index, first loading a block if index lies beyond what is loaded.
        /// Rows are only appended in sequence, so reading a far position also loads every missing
        /// row before it.
        /// </summary>
        public virtual T this[int index]
        {
            get
            {
                PrepareQuery();

                if (_list.Count < index + 1)
                {
                    int additionalSize = (index + 1) - _list.Count;
                    // Example: with 50 rows loaded, index 60 needs 11 more and so loads 50 (rows
                    // 50 to 99); index 120 needs 71 and loads exactly 71 (rows 50 to 120).
                    int size = (additionalSize < 50) ? 50 : additionalSize;

                    SQLiteConnectionWithLock conn = Database.GetConnection(false);

                    using (conn.Lock(aka.bje.mM()))
                    {
                        if (!string.IsNullOrEmpty(_fromStatement))
                        {
                            // Builds one paged SELECT from the selection, FROM, WHERE and ORDER BY
                            // fragments, passing the block size and the number of rows already
                            // loaded so the block continues after them.
                            string limitStatement = string.Format(aka.bje.mm(), _selectionStatement, _fromStatement, _whereStatement, _orderByStatement, size, _list.Count);






                            foreach (T entity in conn.Query<T>(limitStatement, _whereStatementParams))
                                _list.Add(entity);
                        }
                        else
                        {
                            var q = conn.Table<T>();
                            if (_criterios != null)
                            {
                                ParameterExpression pe = Expression.Parameter(typeof(T));
                                var comparisonPredicate = Expression.Lambda<Func<T, bool>>(_criterios, pe);

                                q = q.Where(comparisonPredicate);
                            }
                            if (Order != null)
                            {

                                // Each stored column becomes an (object)x.Column key selector,
                                // applied in the order added; columns marked not ascending use
                                // OrderByDescending.
                                foreach (ColumnOrder ordem in Order)
                                {
                                    ParameterExpression pe = Expression.Parameter(typeof(T));

                                    MemberExpression me = Expression.Property(pe, ordem.ColumnName);

                                    Expression convert = Expression.Convert(me, typeof(object));
                                    var comparisonPredicate = Expression.Lambda<Func<T, object>>(convert, pe);

                                    if (ordem.Ascending)
                                    {
                                        q = q.OrderBy(comparisonPredicate);
                                    }
                                    else
                                    {
                                        q = q.OrderByDescending(comparisonPredicate);
                                    }
                                }
                            }
                            // Skips the rows already loaded and takes one block, appending the
                            // results after them.
                            foreach (T entity in q.Skip(_list.Count).Take(size))
                                _list.Add(entity);
                        }
                    }
                }

                // If index is past the last matching row the block comes back short, and List<T>
                // throws ArgumentOutOfRangeException; a negative index throws the same.
                return _list[index];
            }
        }
        public int Count
        {
            get
            {
                // The first call runs the count query; later calls return the cached value.
                PrepareQuery();
                return _count.Value;
            }
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            // Count is cached after its first read, so this walks positions 0 to Count-1 through
            // the indexer, pulling rows from the database block by block.
            for (int x = 0; x < Count; x++)
                yield return this[x];
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Same walk as the generic enumerator, yielding items as object.
            for (int x = 0; x < Count; x++)
                yield return this[x];
        }

        #endregion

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

        #region ICollection<T> Members

        public bool IsReadOnly
        {
            get { throw new NotImplementedException(); }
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
        /// Fills the array from arrayIndex and loads every row; the array must hold at least Count
        /// items after arrayIndex.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int x = 0; x < Count; x++)
                array[arrayIndex + x] = this[x];
        }

        public bool Remove(T item)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region OrderBy
        /// <summary>
        /// Ordena a coluna (nome do campo) Unidirecional:Crescente
        /// </summary>
        /// <param name="fieldName">nome da coluna a ser ordenada</param>
        /// <returns></returns>
        public DataSource<T> OrderBy(string fieldName)
        {
            // Builds x => (object)x.fieldName; Expression.Property throws ArgumentException when T
            // has no such property, before any clone is made.
            ParameterExpression param = Expression.Parameter(typeof(T));
            MemberExpression ms = Expression.Property(param, fieldName);

            Expression conv = Expression.Convert(ms, typeof(object));
            Expression<Func<T, object>> lambda = Expression.Lambda<Func<T, object>>(conv, param);
            // Appends the column to the order list, so calling OrderBy twice sorts by both
            // columns, the first call's column first.
            return OrderBy(lambda, true);
        }
        /// <summary>
        /// Ordena a coluna (nome do campo) Unidirecional:Decrescente
        /// </summary>
        /// <param name="fieldName">nome da coluna a ser ordenada</param>
        /// <returns></returns>
        public DataSource<T> OrderByDescending(string fieldName)
        {
            ParameterExpression param = Expression.Parameter(typeof(T));
            MemberExpression ms = Expression.Property(param, fieldName);

            Expression conv = Expression.Convert(ms, typeof(object));
            Expression<Func<T, object>> lambda = Expression.Lambda<Func<T, object>>(conv, param);
            return OrderBy(lambda, false);
        }
        /// <summary>
        /// Ordenação bidirecional:Crescente
        /// </summary>
        /// <param name="fieldName">nome da coluna a ser ordenada</param>
        /// <returns></returns>
        public DataSource<T> ThenBy(string fieldName)
        {
            // Identical to OrderBy(fieldName): the column is appended after any earlier ones.
            ParameterExpression param = Expression.Parameter(typeof(T));
            MemberExpression ms = Expression.Property(param, fieldName);

            Expression conv = Expression.Convert(ms, typeof(object));
            Expression<Func<T, object>> lambda = Expression.Lambda<Func<T, object>>(conv, param);
            return OrderBy(lambda, true);
        }
        /// <summary>
        /// Ordenação bidirecional:Decrescente
        /// </summary>
        /// <param name="fieldName">nome da coluna a ser ordenada</param>
        /// <returns></returns>
        public DataSource<T> ThenByDescending(string fieldName)
        {
            ParameterExpression param = Expression.Parameter(typeof(T));
            MemberExpression ms = Expression.Property(param, fieldName);

            Expression conv = Expression.Convert(ms, typeof(object));
            Expression<Func<T, object>> lambda = Expression.Lambda<Func<T, object>>(conv, param);
            return OrderBy(lambda, false);
        }
        /// <summary>
        /// Ordena a coluna (colocar expressão Ex:Lambda (
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="orderExpr"></param>
        /// <returns></returns>
        public DataSource<T> OrderBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return OrderBy<U>(orderExpr, true);
        }
        /// <summary>
        /// Ordena a coluna (colocar expressão Ex:Lambda (
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="orderExpr"></param>
        /// <returns></returns>
        public DataSource<T> OrderByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return OrderBy<U>(orderExpr, false);
        }
        /// <summary>
        /// Ordena a coluna (colocar expressão Ex:Lambda (
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="orderExpr"></param>
        /// <returns></returns>
        public DataSource<T> ThenBy<U>(Expression<Func<T, U>> orderExpr)
        {
            return OrderBy<U>(orderExpr, true);
        }
        /// <summary>
        /// Ordena a coluna (colocar expressão Ex:Lambda (
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="orderExpr"></param>
        /// <returns></returns>
        public DataSource<T> ThenByDescending<U>(Expression<Func<T, U>> orderExpr)
        {
            return OrderBy<U>(orderExpr, false);
        }

        /// <summary>
        /// Accepts only a lambda whose body is a member of the parameter itself, optionally boxed
        /// by Convert as the string overloads produce. x =&gt; x.Name passes; x =&gt;
        /// x.Customer.Name or x =&gt; x.A + x.B throws NotSupportedException. Only the member name
        /// is kept, as a ColumnOrder on a clone.
        /// </summary>
        private DataSource<T> OrderBy<A>(Expression<Func<T, A>> orderExpr, bool ascending)
        {
            if (orderExpr.NodeType == ExpressionType.Lambda)
            {
                LambdaExpression lexpr = orderExpr;

                MemberExpression mbrExpr = null;
                if (lexpr.Body is UnaryExpression uexp && uexp.NodeType == ExpressionType.Convert)
                {
                    mbrExpr = uexp.Operand as MemberExpression;
                }
                else
                {
                    mbrExpr = lexpr.Body as MemberExpression;
                }

                if (mbrExpr != null && mbrExpr.Expression.NodeType == ExpressionType.Parameter)
                {
                    var clone = this.Clone<T>();
                    // A clone with no earlier ordering starts its list here; Clone copies an
                    // existing list, so adding to it leaves this instance's order unchanged.
                    if (clone.Order == null)
                        clone.Order = new List<ColumnOrder>();
                    clone.Order.Add(new ColumnOrder { ColumnName = mbrExpr.Member.Name, Ascending = ascending });
                    return clone;
                }
                else
                    throw new NotSupportedException(aka.bje.mN() + orderExpr);
            }

            throw new NotSupportedException(aka.bje.mn());
        }
        #endregion

        public DataSource<T> Where(Expression<Func<T, bool>> predExpr)
        {
            // A null predicate throws ArgumentNullException; otherwise the clone's filter becomes
            // the earlier filter AND this predicate.
            if (predExpr == null)
                throw new ArgumentNullException(aka.bje.mO());

            if (predExpr.NodeType != ExpressionType.Lambda)
                throw new NotSupportedException(aka.bje.mn());

            Expression comparisonExpr = predExpr.Body;

            var clone = this.Clone<T>();
            clone.ApplyWhere(comparisonExpr);
            return clone;
        }

        private void ApplyWhere(Expression comparisonExpr)
        {
            if (comparisonExpr == null)
                throw new ArgumentNullException(aka.bje.mo());

            // The first predicate is stored as is and each later one is joined with AndAlso, so
            // Where(a).Where(b) keeps rows matching a && b.
            if (_criterios == null)
                _criterios = comparisonExpr;
            else
                _criterios = Expression.AndAlso(_criterios, comparisonExpr);

        }
        #region Join
        public DataSource<TResult> Join<TInner, TKey, TResult>(DataSource<TInner> inner, Expression<Func<T, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<T, TInner, TResult>> resultSelector)
            where TInner : class, new()
            where TResult : class, new()
        {
            throw new NotImplementedException();
        }
        #endregion
        #region Clone
        /// <summary>
        /// Copies the query settings into a fresh instance. The loaded rows, cached count and event
        /// subscribers are not copied, so the clone queries the database again on first use. The
        /// constructor's table name and WHERE seed for U are overwritten with this instance's
        /// values. The order list is copied, not shared; the predicate expression is shared, which
        /// is harmless because expression trees are immutable and ApplyWhere replaces the field
        /// rather than changing the tree.
        /// </summary>
        public DataSource<U> Clone<U>() where U : class, new()
        {
            var clone = new DataSource<U>();
            if (this.Order != null)
            {
                clone.Order = new List<ColumnOrder>(this.Order);
            }

            clone._criterios = _criterios;
            clone._selectionStatement = _selectionStatement;
            clone._fromStatement = _fromStatement;
            clone._whereStatement = _whereStatement;
            clone._orderByStatement = _orderByStatement;
            clone._whereStatementParams = _whereStatementParams;
            clone._tableName = _tableName;

            return clone;
        }
        #endregion

        public bool HasMoreItems
        {
            get
            {
                PrepareQuery();
                // True while fewer rows are loaded than counted; this getter never loads rows
                // itself.
                return (_list.Count < Count);
            }
        }

        public void LoadMoreItemsAsync(uint count)
        {

        }
        #region Query

        /// <summary>
        /// Criar uma consulta selecionada
        /// </summary>
        /// <param name="selectStatement">valor a ser selecionado 
        /// Ex: t.*, p.CODPRODUTO, p.NOME "PRODUTO" </param>
        /// <param name="fromStatement">Tabelas e Joins appropriate 
        /// Ex: CEPCAPRODUTO t,
        ///     CEPRODUTO p </param>
        /// <param name="whereStatement">where appropriado
        /// Ex:  p.CODIGO = t.CODIGO
        ///         AND t.CGCCPF = ?
        /// </param>
        /// <param name="orderByStatement">ordenação por campos disponíveis no select. Requer que a cláusula Select inclua uma lista de campo de ordenação.
        /// 
        ///  Ex:  PRODUTO desc</param>
        /// <param name="statementParams">
        /// Ex: from + where-ids</param>
        /// <returns></returns>
        public DataSource<T> Query(string selectStatement, string fromStatement, string whereStatement, string orderByStatement, params object[] statementParams)
        {
            // Switches the clone to the raw SQL path: once _fromStatement is set, PrepareQuery and
            // the indexer use only these fragments, and Where predicates and column orders are no
            // longer applied.
            var clone = this.Clone<T>();

            // Each fragment gets fixed leading text, so callers pass only the clause body, as in
            // the examples above.
            clone._selectionStatement = aka.bje.mP() + selectStatement;
            clone._fromStatement = aka.bje.mp() + fromStatement;

            // The WHERE text is appended to the existing fragment with fixed text on both sides,
            // so repeated Query calls add their conditions.
            if (!string.IsNullOrEmpty(whereStatement))
                clone._whereStatement += aka.bje.mQ() + whereStatement + aka.bje.mq();

            // A new ORDER BY replaces any earlier one instead of adding to it.
            if (!string.IsNullOrEmpty(orderByStatement))
                clone._orderByStatement = aka.bje.mR() + orderByStatement;

            // Parameters accumulate across calls: with 2 already stored and 1 new, the array is
            // resized to 3 and the new value goes to index 2, following the order of the appended
            // placeholders.
            if (clone._whereStatementParams == null)
                clone._whereStatementParams = statementParams;
            else
            {
                int len = clone._whereStatementParams.Length;
                Array.Resize(ref clone._whereStatementParams, len + statementParams.Length);
                Array.Copy(statementParams, 0, clone._whereStatementParams, len, statementParams.Length);
            }
            return clone;
        }
        #endregion
    }
}

namespace commerce.Infrastructure
{
    using System.Collections.Specialized;

    /// <summary>
    /// Read-only list that shows a DataSource&lt;T2&gt; as T1 items. The source comes from an
    /// OnQuery handler on first access or on Requery, and each row goes through OnCreateObject,
    /// whose handler decides which T1 is returned.
    /// </summary>
    public class DataSource<T1, T2> : ICollection, IEnumerable, ICollection<T1>, IEnumerable<T1>, IReadOnlyList<T1>, IReadOnlyCollection<T1>, INotifyCollectionChanged
        where T1 : class, new() where T2 : class, new()
    {
        public event EventHandler<EventArgs<object>> OnPrepareQuery = delegate { };
        public event EventHandler<EventArgs<object>> OnCreateObject = delegate { };
        public event EventHandler<EventArgs<DataSource<T2>>> OnQuery = delegate { };

        public DataSource()
        {
        }

        #region Query

        /// <summary>
        /// Relays the source's prepare notification as this list's own, with null args.
        /// </summary>
        void OnSourcePrepareQuery(object sender, EventArgs<object> e)
        {
            OnPrepareQuery?.Invoke(this, null);
        }

        /// <summary>
        /// Unhooks the old source, offers handlers a clone of it (null on the first call) through
        /// OnQuery, and adopts whatever ea.Value holds afterwards. It then raises a Reset so bound
        /// views reload. On the first call an OnQuery handler must supply a source, because the
        /// next steps subscribe to it.
        /// </summary>
        public void Requery()
        {
            if (Source != null)
            {
                // Unsubscribing stops the discarded source from raising events on this list.
                Source.OnPrepareQuery -= OnSourcePrepareQuery;
            }

            // The clone is fresh and unloaded, so the same query runs again against current data
            // even when no handler replaces it.
            var ea = new EventArgs<DataSource<T2>>(Source?.Clone<T2>());

            OnQuery?.Invoke(this, ea);
            Source = ea.Value;

            Source.OnPrepareQuery += OnSourcePrepareQuery;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        protected DataSource<T2> Source { get; set; }

        #region  IReadOnlyList<T1>

        public T1 this[int index]
        {
            get
            {
                if (Source == null)
                {
                    Requery();
                }

                // Each read wraps the source row in event args, and OnCreateObject handlers may
                // swap it for a converted object.
                var ea = new EventArgs<object>(Source[index]);
                OnCreateObject?.Invoke(this, ea);

                // The as-cast gives null unless a handler replaced the row with a T1, or the T2
                // row is itself a T1.
                return ea.Value as T1;
            }
        }

        #endregion

        #region ICollection<T1>

        public int Count
        {
            get
            {
                // Creates the source through Requery on first use, then returns the source's
                // cached count.
                if (Source == null)
                {
                    Requery();
                }

                return Source.Count;
            }
        }

        #endregion

        #region IReadOnlyCollection<T1>

        public bool IsReadOnly
        {
            get { throw new NotImplementedException(); }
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

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region ICollection<T1>

        public void Add(T1 item)
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        public bool Contains(T1 item)
        {
            throw new NotImplementedException();
        }

        public void CopyTo(T1[] array, int arrayIndex)
        {
            throw new NotImplementedException();
        }

        public void CopyTo(Array array, int index)
        {
            throw new NotImplementedException();
        }

        public bool Remove(T1 item)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IEnumerable<T1>

        public IEnumerator<T1> GetEnumerator()
        {
            // Walks positions 0 to Count-1 through the indexer, so each item passes through
            // OnCreateObject.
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
    }
}
