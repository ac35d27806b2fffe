/*
 * Extends any ICollection with bulk add and remove; a null collection or sequence makes either
 * call do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
	public static class CollectionExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> enumerable)
        {
            if (enumerable == null || collection == null)
                return;

            // Where filters lazily, so each item is checked against the collection as it grows:
            // adding [a, a, b] to an empty list gives [a, b].
            foreach (var item in enumerable.Where(item => !collection.Contains(item)))
            {
                collection.Add(item);
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> enumerable)
        {
            if (enumerable == null || collection == null)
                return;

            // Remove is called once per item, so it drops a single matching entry each time, and
            // an item that isn't present is skipped.
            foreach (var item in enumerable)
            {
                collection.Remove(item);
            }
        }
	}
}
