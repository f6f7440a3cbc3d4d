using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace commerce.Infrastructure
{
    /// <summary>
    /// Presents the rows of a DataSource&lt;T2&gt; as T1 objects. Each row is converted by
    /// OnCreateObject handlers, and Source is replaced on every Requery.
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

        void OnSourcePrepareQuery(object sender, EventArgs<object> e)
        {
            // Re-raises the source's prepare-query event with this wrapper as sender and null
            // arguments.
            OnPrepareQuery?.Invoke(this, null);
        }

        /// <summary>
        /// The old source is unsubscribed first so it stops forwarding events once it is replaced.
        /// OnQuery handlers receive a clone of the current source and may swap it for a differently
        /// configured list. Whatever value they leave becomes the new Source.
        /// </summary>
        public void Requery()
        {
            if (Source != null)
            {
                Source.OnPrepareQuery -= OnSourcePrepareQuery;
            }

            // When Source is null the clone is null too, so an OnQuery handler must set a non-null
            // value before the subscription below runs.
            var ea = new EventArgs<DataSource<T2>>(Source?.Clone<T2>());

            OnQuery?.Invoke(this, ea);
            Source = ea.Value;

            Source.OnPrepareQuery += OnSourcePrepareQuery;
            // Reset tells bound views to drop cached items and read Count and the indexer again.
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

                // Nothing is cached here. Every read passes the raw row to OnCreateObject, and if
                // the handler leaves a value that is not a T1 the indexer returns null.
                var ea = new EventArgs<object>(Source[index]);
                OnCreateObject?.Invoke(this, ea);

                return ea.Value as T1;
            }
        }

        #endregion

        #region ICollection<T1>

        public int Count
        {
            get
            {
                // The first read of Count or of an item builds the source through Requery.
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
            // Count is read again on every pass, so a Requery during enumeration changes the
            // bound.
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
