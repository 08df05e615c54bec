/*
 * Extension methods for any sequence: position searches, copy-and-sort helpers, iteration with
 * side effects, single-item append, prepend and removal, and a single-match lookup that throws on
 * ambiguity. The methods that yield results are lazy, so their actions run only while the result
 * is enumerated, and again on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Commons.Foundation{
	public static class IEnumerableFundamentalExtensions{

		public static int IndexOf<TSource>(this IEnumerable<TSource> source, TSource obj){
			int i=0;
			foreach (var elem in source){
				// Object.Equals makes a null element match a null argument, so searching for null
				// gives the first null's position.
				if (Object.Equals(elem, obj)) return i;
				i++;
			}
			return -1;
		}
		
		/// <summary>
		/// Finds the position of the first element matching the predicate;
		/// when nothing matches, it returns -1.
		/// </summary>
		public static int IndexOf<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate){
			int i=0;
			foreach (var elem in source){
				if (predicate(elem)) return i;
				i++;
			}
			return -1;
		}

		public static int LastIndexOf<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate){
			// The whole sequence is always read, because a later match replaces the previous
			// position.
			int i=0, last=-1;
			foreach (var elem in source){
				if (predicate(elem)) last=i;
				i++;
			}
			return last;
		}

		public static List<T> AsSorted<T>(this IEnumerable<T> list){
			// Sorting a copy leaves the source untouched; List.Sort is not stable, so equal
			// elements may change order.
			var sorted = new List<T>(list);
			sorted.Sort();
			return sorted; 
		}

		public static List<T> AsSorted<T>(this IEnumerable<T> list, Comparison<T> comparison){
			var sorted = new List<T>(list);
			sorted.Sort(comparison);
			return sorted; 
		}

		public static List<T> AsSorted<T>(this IEnumerable<T> list, Func<T, string> getKey){
			// The key is computed twice per comparison, and a null key from x throws a
			// NullReferenceException.
			return list.AsSorted((x, y) => getKey(x).CompareTo(getKey(y)));
		}


		public static void ForEach<T>(this IEnumerable<T> list, Action<T> action){
			foreach (var item in list)
				action(item);
		}

		public static void Iterate<T>(this IEnumerable<T> list, Action<T,int> action){
			int i=0;
			foreach (var item in list)
				action(item, i++);
		}

		/// <summary>
		/// The action runs only as each item is pulled, so an unenumerated result never runs it.
		/// </summary>
		public static IEnumerable<T> Pipe<T>(this IEnumerable<T> enumerable, Action<T> action) {
			foreach (var item in enumerable) {
				action(item);
				yield return item;
				
			}
		}
		
		public static IEnumerable<T> AppendItem<T>(this IEnumerable<T> enumerable, T itemToAppend) {
			return enumerable.Append(itemToAppend);
		}
		
		public static IEnumerable<T> PrependItem<T>(this IEnumerable<T> enumerable, T itemToPrepend) {
			return enumerable.Prepend(itemToPrepend);
		}
		
		public static IEnumerable<T> Append<T>(this IEnumerable<T> enumerable, T itemToAppend) {
			foreach (var item in enumerable) {
				yield return item;
			}
			yield return itemToAppend;
		}
		
		public static IEnumerable<T> Prepend<T>(this IEnumerable<T> enumerable, T itemToPrepend) {
			yield return itemToPrepend;
			foreach (var item in enumerable) {
				yield return item;
			}
		}
		
		public static IEnumerable<T> Except<T>(this IEnumerable<T> enumerable, T item) {
			// Enumerable.Except has set semantics, so duplicates of the other elements are also
			// collapsed.
			return enumerable.Except(Enumerable.Repeat(item, 1));
		}

		public static T Get<T>(this IEnumerable<T> items, params Func<T, bool>[] predicates) {
			for (int i=0; i<predicates.Length; i++){
				// This call binds to the single-predicate overload, so a predicate with more than
				// one match throws rather than falling through to the next.
				var item = items.Get(predicates[i]);
				if (item != null)
					return item;
			}
			return default(T);
		}
		
		public static T Get<T>(this IEnumerable<T> items, Func<T, bool> predicate, string message=null){
			// All matches are gathered so a second match can be detected; with no match the result
			// is default(T).
			var result = items.Where(predicate).ToList();
			if (result.Count > 1){
				if (message == null){
					message = "Sequence contains more than one matching element: \r\n";
					message += result.Select(item => "\t-"+item.ToString()).Join("\r\n", true);
				}
				throw new InvalidOperationException(message);
			}
			return result.FirstOrDefault();
		}

		/// <summary>
		/// Rejected items go to falseAction during enumeration, in sequence order.
		/// </summary>
		public static IEnumerable<T> Where<T>(this IEnumerable<T> items, Func<T, bool> predicate, Action<T> falseAction){
			foreach(var item in items){
				if (predicate(item))
					yield return item;
				else
					falseAction(item);
			}
		}

	}
}
