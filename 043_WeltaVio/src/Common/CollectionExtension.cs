/*
 * Adds the items one at a time, so an ObservableCollection raises one change notice per item, and
 * an empty sequence adds nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WeltaVio.Common
{
    public static class CollectionExtension
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
