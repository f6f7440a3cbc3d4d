/*
 * Wraps a list that is built only when it is first used. The factory passed to the constructor
 * runs the first time any member needs the contents, and every IList<T> member then forwards to
 * the list it produced. The build happens under a lock, so concurrent first calls run the factory
 * just once; later calls still take the lock but skip the factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace commerce.Infrastructure
{
	public class DeferredList<T> : IList<T>
	{
		/// <summary>
		/// Called on first access. If it throws, IsLoaded stays false and the next access calls it
		/// again.
		/// </summary>
		Func<IList<T>> _Create;
		bool _IsLoaded;
		IList<T> _List;
		object _ListLock = new object();

		internal DeferredList(Func<IList<T>> c)
		{
			_Create = c;
		}

		public bool IsLoaded
		{
			get { return _IsLoaded; }
			private set { _IsLoaded = value; }
		}

		void CheckIsLoaded()
		{
			lock (_ListLock)
			{
				if (!IsLoaded)
				{
					_List = _Create();
					IsLoaded = true;
				}
			}
		}

		public T this[int index]
		{
			get { CheckIsLoaded(); return _List[index]; }
			set { CheckIsLoaded(); _List[index] = value; }
		}

		public int Count
		{
			get { CheckIsLoaded(); return _List.Count; }
		}

		public bool IsReadOnly
		{
			// Even this query forces the load, because the answer comes from the built list.
			get { CheckIsLoaded(); return _List.IsReadOnly; }
		}

		public void Add(T item)
		{
			CheckIsLoaded();
			_List.Add(item);
		}

		public void Clear()
		{
			CheckIsLoaded();
			_List.Clear();
		}

		public bool Contains(T item)
		{
			CheckIsLoaded();
			return _List.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			CheckIsLoaded();
			_List.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			CheckIsLoaded();
			return _List.GetEnumerator();
		}

		public int IndexOf(T item)
		{
			CheckIsLoaded();
			return _List.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			CheckIsLoaded();
			_List.Insert(index, item);
		}

		public bool Remove(T item)
		{
			CheckIsLoaded();
			return _List.Remove(item);
		}

		public void RemoveAt(int index)
		{
			CheckIsLoaded();
			_List.RemoveAt(index);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			CheckIsLoaded();
			return _List.GetEnumerator();
		}
	}
}
