using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Provides extensions for <see cref="Collection{T}"/>.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items of the specified collection to the end of the current collection of items.
        /// </summary>
        /// <typeparam name="T">The type of elements of the collection.</typeparam>
        /// <param name="collection">The collection to add items to.</param>
        /// <param name="items">The collection whose elements should be added to the current collection.</param>
        /// <returns>The collection with the new items added.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="collection"/> is null.
        /// <para>or</para>
        /// <paramref name="items"/> is null.
        /// </exception>
        public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            // Both arguments are checked before any item is added, so a null input leaves the
            // collection unchanged.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Items are added one at a time, so an observable collection raises one change per
            // item.
            foreach (var item in items)
            {
                collection.Add(item);
            }

            return collection;
        }
    }
}
