/*
 * Adds search and removal by predicate to BindingList, scanning the whole list on each call. Find
 * and Exists stop at the first match, while FindAll and RemoveAll visit every item.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Commons.Foundation
{
    public static class BindingListExtensions
    {
        /// <summary>
        /// Returns the first item the predicate accepts, or default(T) when none does. For
        /// reference types, a matching null item looks the same as no match.
        /// </summary>
        public static T Find<T>(this BindingList<T> list, System.Func<T, bool> match)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return list[i];
                }
            }
            //not found
            return default(T);
        }
        public static IEnumerable<T> FindAll<T>(this BindingList<T> bindingList, System.Func<T, bool> match)
        {
            var list = new List<T>();
            for (int i = 0; i < bindingList.Count; i++)
            {
                if (match(bindingList[i]))
                {
                    list.Add(bindingList[i]);
                }
            }
            return list;
        }
        public static bool Exists<T>(this BindingList<T> bindingList, System.Func<T, bool> predicate)
        {
            foreach (T t in bindingList)
            {
                if (predicate(t))
                    return true;
            }
            return false;
        }
        public static void RemoveAll<T>(this BindingList<T> bindingList, System.Func<T, bool> predicate)
        {
            // Matches are gathered first because removing from the list while enumerating it would
            // invalidate the enumerator. Each Remove then deletes one equal item, so duplicate
            // matches are all removed.
            List<T> list = new List<T>();
            foreach (T t in bindingList)
            {
                if (predicate(t))
                    list.Add(t);
            }
            foreach (T t in list)
                bindingList.Remove(t);
        }
    }
}
