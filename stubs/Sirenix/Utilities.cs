// Stand-in for Odin's utility library (Sirenix.Utilities): the collection extension methods the game calls.
using System;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        /// <summary>Calls the action on every element, in order, and returns the sequence.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
                action(item);
            return source;
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>True when the collection is null or holds no element.</summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
