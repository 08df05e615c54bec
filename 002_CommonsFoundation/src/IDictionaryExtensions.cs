/*
 * Adds lookups that return defaults instead of throwing, reverse lookup by value, bulk adding, and
 * a pairwise walk over the combined keys of two dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Foundation
{
    public static class IDictionaryExtensions
    {
        public static TValue GetValue<TKey,TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary.ContainsKey(key))
                return dictionary[key];
            else
                return default(TValue);
        }
        /// <summary>
        /// SingleOrDefault throws when several keys hold the value and gives default(TKey) when
        /// none does. A null stored value makes Equals throw.
        /// </summary>
        public static TKey GetKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue val)
        {
            return dictionary.SingleOrDefault(pair => pair.Value.Equals(val)).Key;
        }
        public static IEnumerable<TKey> GetKeys<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue val)
        {
            return dictionary.Where(pair => pair.Value.Equals(val)).Select(pair => pair.Key);
        }
        /// <summary>
        /// Add throws on a key already present, and the pairs added before it stay in place.
        /// </summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> otherDictionary)
        {
            foreach (var pair in otherDictionary)
                dictionary.Add(pair.Key, pair.Value);
        }
        /// <summary>
        /// Visits every key of either dictionary once, passing default for the side that lacks it:
        /// {a:1,b:2} with {b:3,c:4} yields (a,1,0), (b,2,3), (c,0,4).
        /// </summary>
        public static void Zip<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> otherDictionary, Action<TKey, TValue, TValue> action)
        {
            foreach (var pair in dictionary)
            {
                action(pair.Key, pair.Value, otherDictionary.GetValue(pair.Key));
            }
            foreach (var pair in otherDictionary)
            {
                if(!dictionary.ContainsKey(pair.Key))
                    action(pair.Key, default(TValue), pair.Value);
            }
        }
        public static void ForEach<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Action<TKey, TValue> action)
        {
            foreach (var pair in dictionary)
            {
                action(pair.Key, pair.Value);
            }
        }
    }
}
