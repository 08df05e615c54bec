/*
 * Extension methods over sequences: cross products built as small lists, adjacent-pair combination
 * with optional sentinels, index search with neighbour context, key-based set operations,
 * name-keyed joins, slicing by position or predicate, tree flattening, and in-order insertion. All
 * the joins end in SemiJoin, a GroupJoin that ignores its groups, so each outer item yields
 * exactly one result. The name-keyed overloads build TTarget objects whose First and Second come
 * from the two inputs matched by Name, and FullJoin unions a left pass with a right pass under the
 * key comparer, so left results come first. Several helpers call Count and ElementAt, so their
 * source is enumerated more than once and must yield the same items each time. Recurse,
 * RecurseBreadthFirst, ElementsAt, InsertBefore and InsertAfter are iterators that do no work
 * until enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Commons.Foundation;

namespace Commons.Foundation
{
    public static class IEnumerableExtensions
    {
        #region Permutation
        /// <see cref="https://stackoverflow.com/questions/4679840/lambda-expression-to-return-a-permutation-in-c-sharp"/>
        public static IEnumerable<List<T>> Permuate<T>(this IEnumerable<T> a, Action<T, T> action = null)
        {
            // Reference items are paired by object reference, so an item is never paired with the
            // same instance. For reference items [x, y] the result is (x,y) and (y,x), but not
            // (x,x). Value items, which have no instance of their own, are compared by value.
            var permutations = a.Permuate(a, (aItem, bItem) => typeof(T).IsValueType ? !aItem.Equals(bItem) : (object)aItem != (object)bItem);
            // The returned sequence is the deferred query, so enumerating it again rebuilds the
            // pairs and runs the filter again; action gets the two items of each pair as list[0]
            // and list[1].
            if (action != null)
                permutations.ForEach(list => action(list[0], list[1]));
            return permutations;
        }

        /// <summary>
        /// Cross product in a-major order: a=[1,2], b=[3,4] gives [1,3], [1,4], [2,3], [2,4].
        /// Rejected pairs become null and are dropped by the where clause, and a null predicate
        /// keeps every pair.
        /// </summary>
        public static IEnumerable<List<T>> Permuate<T>(this IEnumerable<T> a, IEnumerable<T> b, Func<T, T, bool> shouldBeSelected = null) =>
            from aItem in a
            from bItem in b
            select (shouldBeSelected == null || shouldBeSelected(aItem, bItem))
                ? new List<T>() { aItem, bItem }
                : null
            into list
            where list != null
            select list;

        /// <summary>
        /// Extends each existing list by one item from b, always building a new list so the lists
        /// in a are left untouched: [[1,2]] with [3,4] gives [1,2,3] and [1,2,4].
        /// </summary>
        public static IEnumerable<List<T>> Permuate<T>(this IEnumerable<List<T>> a, IEnumerable<T> b) =>
            from aItem in a
            from bItem in b
            select new List<T>(aItem.Concat(Enumerable.Repeat(bItem, 1)));

        /// <summary>
        /// Mirror of the overload above that prepends instead: [1,2] with [[3]] gives [1,3] and
        /// [2,3].
        /// </summary>
        public static IEnumerable<List<T>> Permuate<T>(this IEnumerable<T> a, IEnumerable<List<T>> b) =>
            from aItem in a
            from bItem in b
            select new List<T>(Enumerable.Repeat(aItem, 1).Concat(bItem));
        #endregion

        /// <summary>
        /// Applies selector to each adjacent pair, so n items give n-1 results; with no sentinels
        /// an empty or one-item source gives nothing.
        /// </summary>
        public static IEnumerable<TResult> Combine<T, TResult>(this IEnumerable<T> enumerable, Func<T, T, TResult> selector) => 
            enumerable.Combine(default(T), selector, default(T), false, false);

        public static IEnumerable<TResult> Combine<T, TResult>(this IEnumerable<T> enumerable, T first, Func<T, T, TResult> selector) =>
            enumerable.Combine(first, selector, default(T), true, false);

        public static IEnumerable<TResult> Combine<T, TResult>(this IEnumerable<T> enumerable, Func<T, T, TResult> selector, T last) =>
            enumerable.Combine(default(T), selector, last, false, true);

        public static IEnumerable<TResult> Combine<T, TResult>(this IEnumerable<T> enumerable, T first, Func<T, T, TResult> selector, T last) =>
            enumerable.Combine(first, selector, last, true, true);

        /// <summary>
        /// Each sentinel that is switched on adds one more element and so one more result: [a,b,c]
        /// with first f gives selector(f,a), selector(a,b), selector(b,c).
        /// </summary>
        private static IEnumerable<TResult> Combine<T, TResult>(this IEnumerable<T> enumerable, 
            T first,
            Func<T, T, TResult> selector,
            T last,
            bool includeFirst,
            bool includeLast)
        {
            // Results are collected eagerly, so selector runs for every pair before the method
            // returns.
            List<TResult> output = new List<TResult>();
            var list = Enumerable.Repeat(first, includeFirst ? 1 : 0)
                .Concat(enumerable)
                .Concat(Enumerable.Repeat(last, includeLast ? 1 : 0));
            // list is a deferred concatenation, so each Count and ElementAt call walks it again
            // from the start, and the source is enumerated on every call.
            for (int i = 1; i < list.Count(); ++i)
                output.Add(selector(list.ElementAt(i - 1), list.ElementAt(i)));
            return output;
        }

        /// <summary>
        /// For a pair of items (Item<sub>n</sub> and Item<sub>n+1</sub> where n >= 0), item<sub>n</sub> is the preceding item of the pair while item<sub>n+1</sub> is the following item 
        /// of the pair. If the element itself or its preceding item meets criterion, the index of the element will be selected. For example, for a process flow [A, B, A], break criterion of element
        /// is A Item<sub>0</sub>; break criterion of preceding item is A Item<sub>2</sub>; break criterion of both the element and preceding items are A Item<sub>0</sub> and Item<sub>2</sub>.
        /// </summary>
        /// <typeparam name="T">type``</typeparam>
        /// <param name="a">the source collection</param>
        /// <param name="predicate">break criterion</param>
        /// <returns>indices</returns>
        public static IEnumerable<int> GetIndices<T>(this IEnumerable<T> a, Func<T, bool> predicate) => a.GetIndices((item, prevItem) => predicate(item));
        /// <summary>
        /// Reorders the three-argument call so the two-argument predicate receives the element
        /// first and its preceding item second; the following item is discarded.
        /// </summary>
        public static IEnumerable<int> GetIndices<T>(this IEnumerable<T> a, Func<T, T, bool> predicate) => a.GetIndices((item, prevItem, nextItem) => predicate(item, prevItem));
        public static IEnumerable<int> GetIndices<T>(this IEnumerable<T> a, Func<T, T, T, bool> predicate)
        {
            List<int> indices = new List<int>();
            // Indices are zero-based and come out in ascending order.
            for (int i = 0; i < a.Count(); ++i)
            {
                // The first element's preceding item and the last element's following item are
                // default(T), so a predicate cannot tell a missing neighbour from a real
                // default-valued one.
                var prevItem = i > 0 ? a.ElementAt(i - 1) : default(T);
                var nextItem = i < a.Count() - 1 ? a.ElementAt(i + 1) : default(T);
                if (predicate(a.ElementAt(i), prevItem, nextItem))
                    indices.Add(i);
            }
            return indices;
        }

        /// <summary>
        /// Returns items of first whose string key is not matched in second, using the comparer
        /// built from keySelector.
        /// </summary>
        public static IEnumerable<TSource> Except<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, string> keySelector) =>
            first.Except(second,
                KeyEqualityComparer<TSource>.CompareBy(keySelector));

        /// <summary>
        /// Enumerable.Union yields first's items, then second's, skipping any already matched under
        /// the key comparer, so on a collision the item from first wins.
        /// </summary>
        public static IEnumerable<TSource> Union<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, string> keySelector) =>
            first.Union(second,
                KeyEqualityComparer<TSource>.CompareBy(keySelector));

        public static IEnumerable<TTarget> FullJoin<TSource, TTarget>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second,
            Func<TSource, TTarget> firstInSecondSelector,
            Func<TSource, TTarget> secondNotInFirstSelector,
            Func<TSource, string> keySelector,
            Func<TTarget, string> targetKeySelector)
        {
            // Every first item is mapped by firstInSecondSelector and every second item by
            // secondNotInFirstSelector; the union by target key keeps the left result, so a second
            // item only survives if its key is new.
            var output = LeftJoin(first, second, firstInSecondSelector, keySelector)
                .Union(RightJoin(first, second, secondNotInFirstSelector, keySelector),
                    targetKeySelector);
            return output;
        }

        public static IEnumerable<TTarget> FullJoin<TSource, TTarget, T1, T2>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second
            )
            where TSource : INamedObject, IValuedObject<T1>
            where TTarget : INamedObject, IValueTuple<T1, T2>, new()
            where T1 : T2
        {
            // For first {A:1, B:2} and second {B:5, C:7} this gives A with a defaulted Second, B
            // with 2 and 5, and C with a defaulted First, since the left pass claims A and B
            // before the right pass adds C.
            return first.LeftJoin<TSource, TTarget, T1, T2>(second)
                .Union(first.RightJoin<TSource, TTarget, T1, T2>(second), target => target.Name);
        }

        public static IEnumerable<TTarget> FullJoin<TSource, TTarget, T>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second)
            where TSource : INamedObject, IValuedObject<T>
            where TTarget : INamedObject, IValueTuple<T>, new()
        {
            return first.FullJoin<TSource, TTarget, T, T>(second);
        }

        public static IEnumerable<TTarget> FullJoin<TSource, TTarget>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second)
            where TSource : NameNumberValue
            where TTarget : INamedObject, IValueTuple<int?>, new()
        {
            // NameNumberValue sources are joined with int? as the value type on both sides.
            return first.FullJoin<TSource, TTarget, int?>(second);
        }

        public static IEnumerable<TTarget> LeftJoin<TSource, TTarget>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second)
            where TSource : NameNumberValue
            where TTarget : INamedObject, IValueTuple<int?>, new()
        {
            return first.LeftJoin<TSource, TTarget, int?>(second);
        }

        public static IEnumerable<TTarget> LeftJoin<TSource, TTarget, T>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second)
            where TSource : INamedObject, IValuedObject<T>
            where TTarget : INamedObject, IValueTuple<T>, new()
        {
            return first.LeftJoin<TSource, TTarget, T, T>(second);
        }

        public static IEnumerable<TTarget> LeftJoin<TSource, TTarget, T1, T2>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second
            )
            where TSource : INamedObject, IValuedObject<T1>
            where TTarget : INamedObject, IValueTuple<T1, T2>, new()
            where T1 : T2
        {
            // The GroupJoin groups are ignored, so exactly one TTarget is built per item of first,
            // in first's order; the join partner never filters anything.
            return first.LeftJoin(first,
                e =>
                {
                    var o = new TTarget();
                    o.Name = e.Name;
                    o.First = e.Value;
                    // Only the first item of second with the same Name supplies Second; later
                    // duplicates are ignored, and no match yields the default of T1 passed through
                    // To<T2>.
                    var other = second.Where(a => a.Name == e.Name);
                    o.Second = other.Select(a => a.Value).ElementAtOrDefault(0).To<T2>();
                    return o;
                },
                e => e.Name);
        }

        public static IEnumerable<TTarget> LeftJoin<TSource, TTarget>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second,
            Func<TSource, TTarget> firstInSecondSelector,
            Func<TSource, string> keySelector)
        {
            // Each item of first is kept even when nothing in second matches its key.
            return first.SemiJoin(second, firstInSecondSelector, keySelector);
        }

        public static IEnumerable<TTarget> RightJoin<TSource, TTarget>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second)
            where TSource : NameNumberValue
            where TTarget : INamedObject, IValueTuple<int?>, new()
        {
            return first.RightJoin<TSource, TTarget, int?>(second);
        }

        public static IEnumerable<TTarget> RightJoin<TSource, TTarget, T>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second)
            where TSource : INamedObject, IValuedObject<T>
            where TTarget : INamedObject, IValueTuple<T>, new()
        {
            return first.RightJoin<TSource, TTarget, T, T>(second);
        }

        public static IEnumerable<TTarget> RightJoin<TSource, TTarget, T1, T2>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second
            )
            where TSource : INamedObject, IValuedObject<T1>
            where TTarget : INamedObject, IValueTuple<T1, T2>, new()
            where T1 : T2
        {
            // One TTarget per item of second, in second's order; First comes from the first item
            // of first with the same Name, or default when none matches.
            return first.RightJoin(second,
                e =>
                {
                    var o = new TTarget();
                    o.Name = e.Name;
                    var other = first.Where(a => a.Name == e.Name);
                    o.First = other.Select(a => a.Value).ElementAtOrDefault(0);
                    o.Second = e.Value.To<T2>();
                    return o;
                },
                e => e.Name);
        }

        public static IEnumerable<TTarget> RightJoin<TSource, TTarget>(
            this IEnumerable<TSource> first,
            IEnumerable<TSource> second,
            Func<TSource, TTarget> firstInSecondSelector,
            Func<TSource, string> keySelector)
        {
            // second becomes the outer sequence, so every second item is mapped by the selector
            // and order follows second.
            return second.SemiJoin(first, firstInSecondSelector, keySelector);
        }

        private static IEnumerable<TTarget> SemiJoin<TSource, TTarget>(
            this IEnumerable<TSource> list1,
            IEnumerable<TSource> list2,
            Func<TSource, TTarget> firstInSecondSelector,
            Func<TSource, string> keySelector)
        {
            // GroupJoin keeps every outer element even with an empty group, and the result
            // selector ignores the group, so the output equals mapping list1 through
            // firstInSecondSelector; keySelector is still evaluated on the items of both lists.
            var output = list1.GroupJoin(list2, keySelector, keySelector, (e, g) => firstInSecondSelector(e));
            return output;
        }

        #region Reverse Commons.Extension The System.Linq.Enumerable default behaviour

        public static IEnumerable<T> Intersect<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, string> keySelector)
        {
            // Keeps distinct items of first whose key also occurs in second, compared by the
            // string key.
            return first.Intersect(second, new KeyEqualityComparer<T>(keySelector));
        }

        public static IEnumerable<T> Before<T>(this IEnumerable<T> list, T obj)
        {
            // Take with the index of obj yields the items strictly before its first match, and a
            // negative count gives an empty sequence.
            return list.Take(list.IndexOf(obj));
        }

        public static IEnumerable<T> After<T>(this IEnumerable<T> list, T obj)
        {
            // Skips up to and including obj: for [a,b,c] and b the index is 1, so two items are
            // skipped, leaving [c].
            return list.Skip(list.IndexOf(obj) + 1);
        }

        public static IEnumerable<TSource> TakeExpectLast<TSource>(this IEnumerable<TSource> source)
        {
            return source.TakeExpectLast(1);
        }

        public static IEnumerable<TSource> TakeExpectLast<TSource>(this IEnumerable<TSource> source, int count)
        {
            // Drops the last count items: [1,2,3,4] with 1 gives [1,2,3]; a count at or above the
            // length gives an empty sequence, and a negative count keeps everything.
            return source.Take(source.Count() - count);
        }

        /// <summary>
        /// Bypasses the trailing elements of a sequence as long as they satisfy the specified condition.
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
        /// <param name="source">The sequence whose trailing elements are to be bypassed.</param>
        /// <param name="predicate">The condition that the trailing elements must meet to be bypassed.</param>
        /// <returns>elements up to and including the last element that does not satisfy the specified condition</returns>
        public static IEnumerable<TSource> TakeExpectLast<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            // Reverse buffers the whole source, trailing matches are skipped, then the order is
            // restored: [1,0,2,0,0] with x == 0 gives [1,0,2], keeping the inner 0.
            return source.Reverse().SkipWhile(predicate).Reverse();
        }

        public static IEnumerable<TSource> Last<TSource>(this IEnumerable<TSource> source, int count)
        {
            // Keeps the last count items: [1,2,3,4] with 2 skips two and gives [3,4]; a count
            // above the length gives the whole sequence.
            return source.Skip(source.Count() - count);
        }
        #endregion

        #region Linq Operation
        /// <summary>
        /// Depth-first pre-order: each item is yielded before its subtree, and a cyclic child graph
        /// never finishes.
        /// </summary>
        public static IEnumerable<T> Recurse<T>(this IEnumerable<T> enumerable, Func<T, IEnumerable<T>> getChildren)
        {
            foreach (var item in enumerable)
            {
                yield return item;
                // Unlike the breadth-first version there is no null check here, so getChildren
                // must return a sequence (possibly empty) for every item.
                foreach (var child in getChildren(item).Recurse(getChildren))
                    yield return child;
            }
        }

        /// <summary>
        /// Yields a whole level, then gathers the children of that level and recurses: roots [A,B]
        /// with A to [C], B to [D], C to [E] give A, B, C, D, E.
        /// </summary>
        public static IEnumerable<T> RecurseBreadthFirst<T>(this IEnumerable<T> enumerable, Func<T, IEnumerable<T>> getChildren)
        {
            foreach (T item in enumerable)
                yield return item;
            IEnumerable<T> allChildren = new List<T>();
            // enumerable is walked a second time, so it must give the same items as the loop
            // above; null child sequences are skipped.
            foreach (var item in enumerable)
            {
                var children = getChildren(item);
                if (children != null)
                    allChildren = allChildren.Concat(children);
            }
            // Any and the following loop both enumerate allChildren, so getChildren's results are
            // read more than once per level.
            if (allChildren.Any())
            {
                foreach (var child in allChildren.RecurseBreadthFirst(getChildren))
                    yield return child;
            }
        }

        /// <summary>
        /// Reads rows in a single forward pass, so indices must be ascending; a repeated index
        /// yields the same element again.
        /// </summary>
        public static IEnumerable<T> ElementsAt<T>(this IEnumerable<T> rows, IEnumerable<int> indices)
        {
            var e = rows.GetEnumerator();
            // The enumerator now sits on index 0, which oldIndex records; on an empty source
            // hasFirst stays false.
            bool hasFirst = e.MoveNext();
            int oldIndex = 0;
            foreach (var index in indices)
            {
                if (index < oldIndex)
                {
                    throw new ArgumentException("Indices should be in order");
                }

                // Advances from the previous index to the requested one: rows [a,b,c,d] with
                // indices [1,3] step once to b, then twice to d.
                for (int i = oldIndex; i < index; ++i)
                {
                    if (!e.MoveNext())
                    {
                        throw new IndexOutOfRangeException(string.Format("Index '{0}' out of range", index));
                    }
                }
                // Index 0 on an empty source moves nothing in the loop above, so this check is
                // what rejects it.
                if (!hasFirst)
                {
                    throw new IndexOutOfRangeException(string.Format("Index '{0}' out of range", index));
                }
                yield return e.Current;
                oldIndex = index;
            }
        }

        /// <summary>
        /// Insert new element before elements condition match
        /// </summary>
        /// <typeparam name="T">type</typeparam>
        /// <param name="enumerable">source</param>
        /// <param name="getItemToInsert">items to insert before each element</param>
        /// <returns>list with elements inserted before elements condition match</returns>
        public static IEnumerable<T> InsertBefore<T>(this IEnumerable<T> enumerable, Func<T, IEnumerable<T>> getItemToInsert)
        {
            // Each item's inserted items are yielded just before it, and a null result inserts
            // nothing.
            foreach (var item in enumerable)
            {
                var itemToInserts = getItemToInsert(item);
                if (itemToInserts != null)
                    foreach (var itemToInsert in itemToInserts)
                        yield return itemToInsert;
                yield return item;
            }
        }

        /// <summary>
        /// Insert new element after elements condition match
        /// </summary>
        /// <typeparam name="T">type</typeparam>
        /// <param name="enumerable">source</param>
        /// <param name="getItemToInsert">items to insert after each element</param>
        /// <returns>list with elements inserted after elements condition match</returns>
        public static IEnumerable<T> InsertAfter<T>(this IEnumerable<T> enumerable, Func<T, IEnumerable<T>> getItemToInsert)
        {
            // The item is yielded first, then the items getItemToInsert returns for it; null
            // inserts nothing.
            foreach (var item in enumerable)
            {
                yield return item;
                var itemToInserts = getItemToInsert(item);
                if (itemToInserts != null)
                    foreach (var itemToInsert in itemToInserts)
                        yield return itemToInsert;
            }
        }

        /// <summary>
        /// Appends in enumeration order to whatever the list already holds, and nothing is cleared
        /// first.
        /// </summary>
        public static void AddTo(this IEnumerable enumerable, IList list)
        {
            foreach (var item in enumerable)
                list.Add(item);
        }

        public static void AddTo<T>(this IEnumerable<T> enumerable, List<T> list)
        {
            list.AddRange(enumerable);
        }
        #endregion
    }
}
