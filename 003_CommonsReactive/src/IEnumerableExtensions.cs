/*
 * Wraps any IEnumerable<T> as a linked EList<T>, records the source on the new list and, on
 * request, writes its inserts and deletions back to an IList source.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Commons.Foundation;

namespace Commons.Reactive
{
    public static class IEnumerableExtensions
    {
        public static EList<T> ToEList<T>(this IEnumerable<T> source, bool syncSourceList = false)
        {
            // An EList<T> is returned as is, so no wrapper or link is made and syncSourceList has
            // no effect.
            if (source is EList<T>)
                return (EList<T>)source;

            EList<T> enhancedList = new EList<T>(source);

            enhancedList.Sources.Add(source);

            // Connect source and enhanced list if the source is an EList
            if (source is EList)
                (source as EList).Targets.Add(enhancedList);

            // Sync source and destination lists length if its required
            if (source is IList && syncSourceList)
            {
                IList list = (IList)source;
                // The handler is attached after the constructor loaded the first items, so only
                // later inserts and deletions reach the source, at the same index; item changes
                // and resets are not written back. An array source is an IList but fixed-size, so
                // its Insert throws NotSupportedException.
                enhancedList.ListChanged += delegate(object sender, ListChangedEventArgs args)
                {
                    LoopPreventor.Check(enhancedList, () =>
                    {
                        if (args.ListChangedType == ListChangedType.ItemAdded)
                            list.Insert(args.NewIndex, enhancedList[args.NewIndex]);
                        else if (args.ListChangedType == ListChangedType.ItemDeleted)
                            list.RemoveAt(args.NewIndex);
                    });
                };
            }

            return enhancedList;
        }
    }
}
