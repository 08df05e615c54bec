/*
 * Extends SortedList so that an entry can be stored under the default key (null for reference
 * types), which the base list rejects. The indexer, Add, Remove, ContainsKey and Keys send that
 * key to one side field and every other key to the base list.
 */
using System.Collections.Generic;

namespace Commons.Foundation
{
    public class ESortedList<TKey, TItem> : SortedList<TKey, TItem>
    {
        /// <summary>
        /// Holds the value for the default key. A default TItem here means "absent", so storing
        /// default(TItem) under that key cannot be told apart from storing nothing.
        /// </summary>
        private TItem nullKeyItem;

        public new TItem this[TKey key]
        {
            get {
                if (IsNull(key)) return nullKeyItem;
                return base[key];
            }
            set {
                if (IsNull(key)) nullKeyItem = value;
                else base[key] = value;
            }
        }

        public new void Add(TKey key, TItem value)
        {
            // Unlike base.Add, adding the default key twice overwrites the value instead of
            // throwing.
            if (IsNull(key)) nullKeyItem = value;
            else base.Add(key, value);
        }

        public new bool Remove(TKey key)
        {
            if (IsNull(key))
            {
                bool hasNull = !IsNull(nullKeyItem);
                nullKeyItem = default(TItem);
                return hasNull;
            }
            return base.Remove(key);
        }

        public new bool ContainsKey(TKey key)
        {
            if (IsNull(key)) return !IsNull(nullKeyItem);
            return base.ContainsKey(key);
        }

        /// <summary>
        /// Compares against default(T), so for value-type keys such as int the key 0 also goes to
        /// the side field.
        /// </summary>
        bool IsNull<T>(T key)
        {
            return Equals(key, default(T));
        }

        public new IList<TKey> Keys
        {
            get {
                var list = new List<TKey>(base.Keys);
                // The default key is put first in the list. Count and enumeration still come from
                // the base list and leave this entry out.
                if(!IsNull(nullKeyItem)) list.Insert(0, default(TKey));
                return list; 
            }
        }
    }
}
