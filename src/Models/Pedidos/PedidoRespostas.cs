/*
 * Keeps an ordered list of Guid and string pairs behind the IList interface, and the class also
 * derives from Base. Every list member, including both enumerators, forwards to one private List,
 * so order, bounds checks and exceptions are those of List.
 */
using System;
using System.Collections.Generic;

namespace commerce.Models.Pedidos
{
    public class PedidoRespostas : Base, IList<KeyValuePair<Guid,string>>
    {
        //accessors;
        List<KeyValuePair<Guid, string>> itens = new List<KeyValuePair<Guid, string>>();
        public KeyValuePair<Guid, string> this[int index] { get => ((IList<KeyValuePair<Guid, string>>)itens)[index]; set => ((IList<KeyValuePair<Guid, string>>)itens)[index] = value; }

        public int Count => ((ICollection<KeyValuePair<Guid, string>>)itens).Count;

        public bool IsReadOnly => ((ICollection<KeyValuePair<Guid, string>>)itens).IsReadOnly;

        public void Add(KeyValuePair<Guid, string> item)
        {
            ((ICollection<KeyValuePair<Guid, string>>)itens).Add(item);
        }

        public void Clear()
        {
            ((ICollection<KeyValuePair<Guid, string>>)itens).Clear();
        }

        public bool Contains(KeyValuePair<Guid, string> item)
        {
            // Pairs are matched by default struct equality on both Guid and string, so a pair with
            // the same Guid but different text is not found.
            return ((ICollection<KeyValuePair<Guid, string>>)itens).Contains(item);
        }

        public void CopyTo(KeyValuePair<Guid, string>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<Guid, string>>)itens).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<Guid, string>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<Guid, string>>)itens).GetEnumerator();
        }

        public int IndexOf(KeyValuePair<Guid, string> item)
        {
            return ((IList<KeyValuePair<Guid,string>>)itens).IndexOf(item);            
        }

        /// <summary>
        /// An index equal to Count appends at the end.
        /// </summary>
        public void Insert(int index, KeyValuePair<Guid, string> item)
        {
            ((IList<KeyValuePair<Guid, string>>)itens).Insert(index, item);
        }

        public bool Remove(KeyValuePair<Guid, string> item)
        {
            // Removes only the first equal pair and returns false when none matches.
            return ((ICollection<KeyValuePair<Guid, string>>)itens).Remove(item);
        }

        public void RemoveAt(int index)
        {
            ((IList<KeyValuePair<Guid, string>>)itens).RemoveAt(index);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((IEnumerable<KeyValuePair<Guid, string>>)itens).GetEnumerator();
    }
}
