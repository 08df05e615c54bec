/*
 * Copies key-value pairs into a new Dictionary. A repeated key makes Add throw ArgumentException,
 * so the input keys must be distinct.
 */
using System.Collections.Generic;

namespace Commons.Foundation
{
    public static class IEnumerableDictionaryExtensions
    {
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> enumerable)
        {
            Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
            foreach (var kvp in enumerable)
                dictionary.Add(kvp.Key, kvp.Value);
            return dictionary;
        }
    }
}
