// Stand-in for Syncfusion.Data.Extensions (Syncfusion.Data assembly): the enumerable helpers the app calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Syncfusion.Data.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>Copies a non-generic list into a List of T; an item that is not a T throws.</summary>
        public static List<T> ToList<T>(this IList source)
        {
            var list = new List<T>(source.Count);
            foreach (var item in source)
                list.Add((T)item);
            return list;
        }
    }
}
