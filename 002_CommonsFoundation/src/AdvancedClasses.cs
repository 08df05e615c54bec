/*
 * Generic collection helpers: MultiValueDictionary and MultiValueSortedList map a key to a list of
 * items, MultiLevelDictionary maps a key to an inner dictionary, KeyEqualityComparer compares
 * objects by a string key, and the TList classes are tuple lists with a positional Add. The keyed
 * types create the inner container the first time a key is used. MultiValueDictionary and
 * MultiLevelDictionary also drop a key once its container becomes empty. Their lookups return an
 * empty list or a default value for a missing key instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Foundation
{
    /// <summary>
    /// A Dictionary that allows duplicate items in a list for each key
    /// </summary>
    public class MultiValueDictionary<TKey, TItem> : Dictionary<TKey, List<TItem>>
    {
        public void AddItem(TKey key, TItem val)
        {
            // Serializes this method with RemoveItem on the same instance; the other members of
            // this class take no lock.
            lock (this)
            {
                // Creates the list on first use of a key; duplicates are kept, so adding the same
                // item twice stores it twice.
                if (!ContainsKey(key))
                    Add(key, new List<TItem>());
                this[key].Add(val);
            }
        }

        public void RemoveItem(TKey key, TItem item)
        {
            lock (this)
            {
                if (ContainsKey(key))
                {
                    // List.Remove drops only the first equal occurrence, so an item added twice
                    // needs one call per copy.
                    this[key].Remove(item);
                    // Removes the key once its last item goes, so an emptied key does not linger
                    // in Keys or Count.
                    if (this[key].Count == 0)
                        Remove(key);
                }
            }
        }

        /// <summary>
        /// A missing key yields a fresh empty list that is not stored, so adding to it does not
        /// change the dictionary; an existing key returns the live list.
        /// </summary>
        public List<TItem> GetValue(TKey key)
        {
            if (ContainsKey(key))
                return this[key];
            return new List<TItem>();
        }

        public bool ContainsItem(TKey key, TItem item)
        {
            List<TItem> items = GetValue(key);
            return items.Contains(item);
        }

        /// <summary>
        /// Runs action on each item of the key's list before removing the key, and returns false
        /// without calling it when the key is absent; a null action just removes the key.
        /// </summary>
        public bool Remove(TKey key, Action<TItem> action)
        {
            if (!ContainsKey(key))
                return false;

            if (action != null)
                foreach (TItem item in this[key])
                    action(item);
            this.Remove(key);
            return true;
        }

        /// <summary>
        /// Unlike AddItem this takes no lock, and an empty list still creates the key with an empty
        /// list.
        /// </summary>
        public void AddRange(TKey key, List<TItem> list)
        {
            if (!ContainsKey(key))
                Add(key, new List<TItem>());
            this[key].AddRange(list);
        }

        public TKey GetFirstKeyContaining(TItem item)
        {
            // Scans pairs in dictionary enumeration order and returns the first key whose list
            // holds the item.
            var pair = this.FirstOrDefault(p => p.Value.Contains(item));
            // FirstOrDefault gives a default pair when nothing matches; comparing against it maps
            // that case to default(TKey), e.g. null for string keys or 0 for int keys.
            return pair.Equals(default(KeyValuePair<TKey, List<TItem>>)) ? default(TKey) : pair.Key;
        }

        public bool AnyKeyContains(TItem item)
        {
            return this.Any(pair => pair.Value.Contains(item));
        }
    }

    /// <summary>
    /// Supplies the base class's Comparison and HashCode delegates from one key function, so two
    /// objects with the same key string count as equal and also share a hash.
    /// </summary>
    public class KeyEqualityComparer<T> : GenericEqualityComparer<T>
    {
        public static KeyEqualityComparer<T> CompareBy(Func<T, string> getKey)
        {
            return new KeyEqualityComparer<T>(getKey);
        }
        public KeyEqualityComparer(Func<T, string> getKey)
        {
            Comparison = (arg1, arg2) => getKey(arg1) == getKey(arg2);
            HashCode = arg => getKey(arg).GetHashCode();
        }
    }

    /// <summary>
    /// A Dictionary that allows duplicate items in a list for each key, which is sorted with IComparer of TKey
    /// </summary>
    public class MultiValueSortedList<TKey, TValue> : ESortedList<TKey, List<TValue>>
    {
        /// <summary>
        /// When true, IndexOfKeyValue counts keys from Keys.After instead of Keys.Before and
        /// mirrors positions inside a key's list.
        /// </summary>
        bool descending;

        public MultiValueSortedList(bool descending = false)
        {
            this.descending = descending;
        }

        public void AddItem(TKey key, TValue value)
        {
            if (!ContainsKey(key))
                Add(key, new List<TValue>());
            this[key].Add(value);
        }

        /// <summary>
        /// Returns a flat position: the item counts of the keys from Keys.Before (Keys.After when
        /// descending) plus the value's position in its own list. Example ascending: if
        /// Keys.Before(B) yields A with 2 items and value is B's second item, the result is 2 + 1 =
        /// 3.
        /// </summary>
        public int IndexOfKeyValue(TKey key, TValue value)
        {
            var lowerKeys = descending ? Keys.After(key) : Keys.Before(key);
            int index = this[key].IndexOf(value);
            // In descending mode the position within the list is mirrored: index 0 of a 3-item
            // list becomes 2. An absent value gives IndexOf -1, which ascending passes through and
            // descending turns into Count.
            index = descending ? this[key].Count - index-1 : index;
            return lowerKeys.Sum(k => this[k].Count) + index;
        }

        public void RemoveItem(TKey key, TValue value)
        {
            // Leaves the key in place even when its list becomes empty, so it still counts in
            // IndexOfKeyValue sums with zero items.
            if (ContainsKey(key))
                this[key].Remove(value);
        }
    }

    public class MultiLevelDictionary<TKey, TInnerKey, TValue> : Dictionary<TKey, Dictionary<TInnerKey, TValue>>
    {
        public void AddItem(TKey key, TInnerKey innerKey, TValue val)
        {
            if (!ContainsKey(key))
                Add(key, new Dictionary<TInnerKey, TValue>());
            // Assigning through the indexer overwrites an existing inner value instead of throwing
            // as Dictionary.Add would.
            this[key][innerKey] = val;
        }

        public void RemoveItem(TKey key, TInnerKey innerKey)
        {
            if (this.ContainsKey(key))
            {
                this[key].Remove(innerKey);
                // Drops the outer key when its inner dictionary becomes empty.
                if (this[key].Count == 0)
                    this.Remove(key);
            }
        }

        public bool ContainsItem(TKey key, TInnerKey innerKey)
        {
            if (ContainsKey(key))
            {
                var list = this[key];
                if (list.ContainsKey(innerKey))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns default(TValue) when either key is missing, which looks the same as a stored
        /// default value; ContainsItem tells the two apart.
        /// </summary>
        public TValue GetValue(TKey key, TInnerKey innerKey)
        {
            if (ContainsKey(key))
                if (this[key].ContainsKey(innerKey))
                    return this[key][innerKey];
            return default(TValue);
        }
    }

    public class TList<T1, T2> : List<Tuple<T1, T2>>
    {
        public void Add(T1 t1, T2 t2)
        {
            Add(Tuple.Create(t1, t2));
        }
    }

    public class TList<T1, T2, T3> : List<Tuple<T1, T2, T3>>
    {
        public void Add(T1 t1, T2 t2, T3 t3)
        {
            Add(Tuple.Create(t1, t2, t3));
        }

        /// <summary>
        /// Finds the tuple whose first element equals t1 by a linear scan; returns null when none
        /// matches and throws ArgumentException when several do, since Add allows repeated first
        /// elements.
        /// </summary>
        public Tuple<T1, T2, T3> this[T1 t1]
        {
            get
            {
                var list = this.Where(tuple => tuple.Item1.Equals(t1)).ToList();
                if (list.Count > 1)
                    throw new ArgumentException();
                return list.Count == 1 ? list[0] : null;
            }
        }

        public bool ContainsKey(T1 t1)
        {
            return this.FirstOrDefault(tuple => tuple.Item1.Equals(t1)) != null;
        }
    }

    public class TList<T1, T2, T3, T4> : List<Tuple<T1, T2, T3, T4>>
    {
        public void Add(T1 t1, T2 t2, T3 t3, T4 t4)
        {
            Add(Tuple.Create(t1, t2, t3, t4));
        }
    }

    public class TList<T1, T2, T3, T4, T5> : List<Tuple<T1, T2, T3, T4, T5>>
    {
        public void Add(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5)
        {
            Add(Tuple.Create(t1, t2, t3, t4, t5));
        }
    }

    public class TList<T1, T2, T3, T4, T5, T6> : List<Tuple<T1, T2, T3, T4, T5, T6>>
    {
        public void Add(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6)
        {
            Add(Tuple.Create(t1, t2, t3, t4, t5, t6));
        }
    }

    public class TList<T1, T2, T3, T4, T5, T6, T7> : List<Tuple<T1, T2, T3, T4, T5, T6, T7>>
    {
        public void Add(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6, T7 t7)
        {
            Add(Tuple.Create(t1, t2, t3, t4, t5, t6, t7));
        }
    }
}
