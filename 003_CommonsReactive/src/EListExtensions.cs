/*
 * Builds derived EList instances from a source EList, each kept in step by a helper object
 * (ListFilter, ListSelector, ListMultiplier, ListGrouper, ListSorter, ListWindow) or by event
 * handlers. Several methods come in pairs: one creates a fresh target, the ...To variant fills a
 * given one, and both start the helper and return the target. Set operations instead build
 * UnionList, ConcatList, IntersectedList or ExceptList objects and register their inputs on them.
 * GetSources searches the Sources graph of linked lists, while Reverse and the non-generic Cast
 * and OfType wire events directly.
 */
using Commons.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Commons.Reactive
{
    public static class EListExtensions
    {
        #region Where-Select-SelectMany-Cast-OfType

        public static EList<T> Where<T>(this EList<T> source, Func<T, bool> predicate, bool bidirectional = false)
        {
            var target = GetNewEList<T>(source);
            return source.WhereTo(target, predicate, false);           
        }

        /// <summary>
        /// Copies the items of the target argument into source starting at index, through a
        /// ListFilter that accepts everything. The converter runs beforeInsertAction on each item
        /// and passes the item on unchanged. The returned list is source.
        /// </summary>
        public static EList<T> InsertRange<T>(this EList<T> source, int index, EList<T> target, Action<T> beforeInsertAction = null)
        {
            return target.FilterTo(source,
                o => true,
                filter => filter.InsertIndex = index,
                o =>
                {
                    beforeInsertAction.Call((T)o);
                    return o;
                });
        }

        public static EList<T> WhereTo<T>(this EList<T> source, EList<T> target, Func<T, bool> predicate, bool bidirectional = false)
        {
            // The filter becomes target.updater, so target.Update() reruns this filter.
            var filterList = source.FilterTo(target,
                o => predicate((T)o),
                filter => target.updater = filter);

            // The reverse link is a second filter from target back to source that accepts every
            // item, with InitializeTarget set to false before it starts.
            if (bidirectional)
                target.FilterTo(source, o => true, filter => filter.InitializeTarget = false);

            return filterList;
        }

        public static EList<TResult> Select<TSource, TResult>(this EList<TSource> source, Func<TSource, TResult> selector)
        {
            var target = GetNewEList<TResult>(source);
            return source.SelectTo(target, selector);
        }

        public static EList<TResult> SelectTo<TSource, TResult>(this EList<TSource> source, EList<TResult> target, Func<TSource, TResult> selector)
        {
            // Each result is wrapped in a one-element list so a single-result selector fits the
            // same ListSelector path as SelectMany.
            var selectorList = new ListSelector<TSource, TResult>(source, target, s => new List<TResult>() {selector(s)}) ;
            selectorList.Start();

            return target;
        }

        public static EList<TResult> SelectMany<TSource, TResult>(this EList<TSource> source, Func<TSource, IEnumerable<TResult>> selector)
        {
            var target = GetNewEList<TResult>(source);
            
            return source.SelectManyTo(target, selector);
        }

        public static EList<TResult> SelectManyTo<TSource, TResult>(this EList<TSource> source, EList<TResult> target, Func<TSource, IEnumerable<TResult>> selector)
        {
            var selectorList = new ListSelector<TSource, TResult>(source, target, selector);
            selectorList.Start();

            return target;
        }

        public static EList<TResult> SelectMany<TSource, TCollection, TResult>(this EList<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TSource, TCollection, TResult> resultSelector)
        {
            var target = GetNewEList<TResult>(source);

            var multiplierList = new ListMultiplier<TSource, TCollection, TResult>(source, target, collectionSelector, resultSelector);
            multiplierList.Start();

            return target;
        }

        public static EList<List<T>> Permuate<T>(this EList<T> a, EList<T> b) where T : ICloneable
        {
            // The collection selector returns b for every item of a, and each pair becomes the
            // two-element list [aItem, bItem].
            return a.SelectMany(s => b, (aItem, bItem) => new List<T>() { aItem, bItem });
        }

        public static EList<List<T>> Permuate<T>(this EList<List<T>> a, EList<T> b) where T : ICloneable
        {
            // Enumerable.Union drops duplicates, so bItem is appended only if aItem holds no equal
            // value; [x, y] combined with y stays [x, y].
            return a.SelectMany(s => b, (aItem, bItem) => aItem.Union(new[] { bItem }).ToList());
        }

        public static EList<List<T>> Permuate<T>(this EList<T> a, EList<List<T>> b) where T : ICloneable
        {
            // aItem comes first, and Union keeps only the first of any equal values.
            return a.SelectMany(s => b, (aItem, bItem) => new[] { aItem }.Union(bItem).ToList());
        }

        public static EList<TResult> Map<TSource, TResult>(this EList<TSource> source, Action<TSource, TResult> mapper) where TResult : new()
        {
            var target = GetNewEList<TResult>(source);
            return source.MapTo(target, mapper);
        }

        public static EList<TResult> MapTo<TSource, TResult>(this EList<TSource> source, EList<TResult> target, Action<TSource, TResult> mapper) where TResult : new()
        {
            var selectorList = new ListSelector<TSource, TResult>(source, target, mapper);
            selectorList.Start();

            return target;
        }

        public static EList<TResult> MapToMany<TSource, TResult>(this EList<TSource> source, Action<TSource, EList<TResult>> multiMapper) where TResult : new()
        {
            var target = GetNewEList<TResult>(source);

            return source.MapToManyTo(target, multiMapper);
        }

        public static EList<TResult> MapToManyTo<TSource, TResult>(this EList<TSource> source, EList<TResult> target, Action<TSource, EList<TResult>> multiMapper) where TResult : new()
        {
            var listMapper = new ListSelector<TSource, TResult>(source, target, multiMapper);            
            listMapper.Start();

            return target;
        }

        /// <summary>
        /// With bidirectional, the reverse cast from target back to source is wired before the
        /// forward cast fills target.
        /// </summary>
        public static EList<TTarget> Cast<TTarget, T>(this EList<T> source, bool bidirectional = false)
        {
            var target = GetNewEList<TTarget>(source);

            if (bidirectional)
                target.CastTo(source);

            return source.CastTo(target);
        }

        public static EList<TTarget> CastTo<T, TTarget>(this EList<T> source, EList<TTarget> target)
        {
            return source.FilterTo(target, o => true);
        }

        public static EList<TTarget> OfType<TTarget, T>(this EList<T> source, bool bidirectional = false)
        {
            var target = GetNewEList<TTarget>(source);

            if (bidirectional)
                OfTypeTo(target, source);

            return OfTypeTo(source, target);
        }

        public static EList<TTarget> OfTypeTo<T,TTarget>(EList<T> source, EList<TTarget> target)
        {
            // Only items that are TTarget pass; a null item fails the is test and is left out.
            return source.FilterTo(target, o => o is TTarget);            
        }

        #endregion Where-Select-SelectMany-Cast-OfType

        private static EList<T> GetNewEList<T>(EList source)
        {
            return new EList<T>();
        }

        /// <summary>
        /// Shared by the filter-based methods. filterAction runs before Start, so what it sets,
        /// such as InsertIndex, InitializeTarget or the target's updater, is in place when
        /// filtering begins. converter may be null. Returns target, not the filter.
        /// </summary>
        private static EList<TTarget> FilterTo<T, TTarget>(
            this EList<T> source,
            EList<TTarget> target, 
            Func<object, bool> predicate, 
            Action<ListFilter<T>> filterAction = null, 
            Func<object, object> converter = null)
        {
            var filterList = new ListFilter<T>(source, target, predicate);
            filterList.Converter = converter;
            
            if (filterAction != null)
                filterAction(filterList);

            filterList.Start();
            return target;
        }

        #region Set Operations - Union-Concat-Intersect-Except Methods 

        public static EList<T> Union<T>(this EList<T> first, T second)
        {
            var unionList = new UnionList<T>();
            unionList.AddSource(first);
            unionList.AddSource(second);

            return unionList;
        }

        public static EList<T> Union<T>(this EList<T> first, EList<T> second)
        {
            var unionList = new UnionList<T>();
            unionList.AddSource(first);
            // second is cast to IEnumerable before AddSource, while the single-item overload
            // passes its value as is.
            unionList.AddSource((IEnumerable)second);

            return unionList;
        }

        public static EList<T> Concat<T>(this EList<T> first, T second)
        {
            var unionList = new ConcatList<T>();
            unionList.AddSource(first);
            unionList.AddSource(second);

            return unionList;
        }

        public static EList<T> Intersect<T>(this EList<T> first, T second)
        {
            var intersectList = new IntersectedList<T>();
            intersectList.AddSource(first);
            // With a single T, overload resolution picks AddIntersect(object); the EList overload
            // below picks AddIntersect(IEnumerable<T>).
            intersectList.AddIntersect(second);

            return intersectList;
        }

        public static EList<T> Intersect<T>(this EList<T> first, EList<T> second)
        {
            var intersectList = new IntersectedList<T>();
            intersectList.AddSource(first);
            intersectList.AddIntersect(second);

            return intersectList;
        }

        public static EList<T> Except<T>(this EList<T> first, T second)
        {
            var exceptList = new ExceptList<T>();
            exceptList.AddSource(first);
            // As with Intersect, a single T goes to AddExcept(object) and an EList to
            // AddExcept(IEnumerable<T>).
            exceptList.AddExcept(second);

            return exceptList;
        }

        public static EList<T> Except<T>(this EList<T> first, EList<T> second)
        {
            var exceptList = new ExceptList<T>();
            exceptList.AddSource(first);
            exceptList.AddExcept(second);

            return exceptList;
        }

        /// <summary>
        /// Returns the first matching source, or null when none matches; the lazy iterator stops at
        /// the first hit.
        /// </summary>
        public static IEnumerable GetSource(this EList list, Func<IEnumerable, bool> predicate)
        {
            return list.GetSources(predicate).FirstOrDefault();
        }

        public static IEnumerable<IEnumerable> GetSources(this EList list, Func<IEnumerable, bool> predicate)
        {
            return GetSources(list,predicate,new List<IEnumerable>());
        }

        /// <summary>
        /// Searches Sources depth first. visited holds every EList already entered, so cycles, such
        /// as lists that list each other, end the search instead of recursing forever. A matching
        /// source is yielded and not searched further, a non-matching EList is searched
        /// recursively, and other non-matching sources are skipped. Being an iterator, it runs only
        /// when enumerated.
        /// </summary>
        private static IEnumerable<IEnumerable> GetSources(this EList list, Func<IEnumerable, bool> predicate, List<IEnumerable> visited)
        {
            visited.Add((IEnumerable)list);

            foreach (var source in list.Sources)
            {
                if (visited.Contains(source))
                    continue;

                if (predicate(source))
                    yield return source;
                else if (source is EList)
                {
                    var sources = GetSources(source as EList, predicate, visited);
                    foreach (var childSource in sources)
                        yield return childSource;
                }
            }
        }

        #endregion Set Operations - Union-Concat-Intersect-Except Methods 

        #region Reverse

        /// <summary>
        /// Starts from a reversed copy and mirrors later inserts and removals by index;
        /// replacements through SetItem, such as those made by Sort, are not mirrored.
        /// </summary>
        public static EList<T> Reverse<T>(this EList<T> list)
        {
            var reverse = new EList<T>();
            reverse.AddRange(Enumerable.Reverse(list));

            // Count already includes the new item, so index i maps to Count - 1 - i. Example: [a,
            // b] reversed is [b, a]; inserting c at 0 gives Count 3 and reverse index 2, so [b, a,
            // c].
            list.ItemInserted += (obj, l, index) => reverse.Insert(list.Count - index - 1, obj);
            // Count has already dropped, so the removed index i maps to Count - i. Example: [a, b,
            // c] reversed is [c, b, a]; removing b at 1 leaves Count 2 and removes reverse index
            // 1, giving [c, a].
            list.ItemRemovedFrom += (obj, l, index) => reverse.RemoveAt(list.Count - index);

            return reverse;
        }
        #endregion

        #region GroupBy

        public static EList<Grouping<TKey, TSource>> GroupBy<TSource, TKey>(this EList<TSource> source, Expression<Func<TSource, TKey>> keySelector)
        {
            var destination = new EList<Grouping<TKey, TSource>>();
            var groupLinq = new ListGrouper<TSource, TKey>(source, destination, keySelector);
            // grouper is set before Start so AddEmptyGroup works on the returned list.
            destination.grouper = groupLinq;
            groupLinq.Start();

            return destination;
        }
        #endregion

        #region Sorting Methods

        public static EList<TSource> OrderBy<TSource, TKey>(this EList<TSource> source, Expression<Func<TSource, TKey>> keySelector)
        {
            var destination = new EList<TSource>();

            // The last argument is the descending flag: false here, true in OrderByDescending.
            var sorter = new ListSorter<TSource, TKey>(source, destination, keySelector, false);
            sorter.Start();
            
            return destination;
        }

        public static EList<TSource> OrderByDescending<TSource, TKey>(this EList<TSource> source, Expression<Func<TSource, TKey>> keySelector)
        {
            var destination = new EList<TSource>();

            var sorter = new ListSorter<TSource, TKey>(source, destination, keySelector, true);
            sorter.Start();

            return destination;
        }

        #endregion

        #region GroupBy Select

        public static EList<TResult> GroupBy<TSource, TKey, TResult>(this EList<TSource> source, Expression<Func<TSource, TKey>> keySelector, Func<TKey, EList<TSource>, TResult> resultSelector)
        {
            var destination = new EList<TResult>();
            var groupLinq = new ListGrouper<TSource, TKey, TResult>(source, destination, keySelector, resultSelector);
            destination.grouper = groupLinq;
            groupLinq.Start();

            return destination;
        }

        #endregion

        #region Cast

        public static EList<TResult> Cast<TResult>(this EList source)
        {
            // Every element is kept and cast, so an element that is not a TResult throws
            // InvalidCastException; OfType keeps only elements that pass the is test.
            return Convert<TResult>(source, o => true);
        }

        public static EList<TResult> OfType<TResult>(this EList source)
        {
            return Convert<TResult>(source, o => o is TResult);
        }

        /// <summary>
        /// Copies the matching elements, then follows the source through ObjectAdded and
        /// ObjectRemoved. New items are appended with Add, so the target follows arrival order
        /// rather than insert positions, and replaced items are not followed.
        /// </summary>
        private static EList<TResult> Convert<TResult>(EList source, Func<object, bool> predicate)
        {
            EList<TResult> target = new EList<TResult>();
            foreach (var element in source)
            {
                if(predicate(element))
                {
                    TResult o = (TResult)element;
                    target.Add(o);
                }
            }

            source.ObjectAdded += (o, list) =>
            {
                if (predicate(o))
                target.Add((TResult)o);
            };

            // Removes only items that pass the predicate; Remove is a no-op when the item was never added.
            source.ObjectRemoved += (o,list) =>
            {
                if (predicate(o))
                target.Remove((TResult)o);
            };

            return target;
        }

        #endregion

        #region Take-Skip

        public static EList<TSource> Take<TSource>(this EList<TSource> source, int count)
        {
            var target = new EList<TSource>();
            // ListWindow gets start 0 and length count; Skip passes start count and a null length.
            var selectorList = new ListWindow<TSource>(source, target, 0, count);
            selectorList.Start();

            return target;
        }

        public static EList<TSource> Skip<TSource>(this EList<TSource> source, int count)
        {
            var target = new EList<TSource>();
            var selectorList = new ListWindow<TSource>(source, target, count, null);
            selectorList.Start();

            return target;
        }

        #endregion
    }
}
