/*
 * Non-null keys go to the base dictionary, while the null key's presence and value live in two
 * fields. Because these members are declared with new, the null handling applies only through an
 * EDictionary-typed reference. Count, Keys and enumeration come from the base dictionary, so they
 * never include the null key.
 */
using System.Collections.Generic;

namespace Commons.Foundation.Collections
{
    /// <summary>
    /// A Dictionary that also takes a null key, which Dictionary rejects; the null key's value is
    /// kept outside the base dictionary.
    /// </summary>
    public class EDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private bool hasNullKey;
        private TValue nullKeyValue;

        public new TValue this[TKey key]
        {
            get
            {
                if (key != null)
                    return base[key];
                if (!hasNullKey)
                    throw new KeyNotFoundException();
                return nullKeyValue;
            }
        }

        public new void Add(TKey key, TValue value)
        {
            if (key != null)
                base.Add(key, value);
            else
            {
                // Unlike the base Add, a second null-key Add does not throw; it replaces the
                // earlier value.
                hasNullKey = true;
                nullKeyValue = value;
            }
        }

        public new bool ContainsKey(TKey key)
        {
            return key == null ? hasNullKey : base.ContainsKey(key);
        }

        public new bool Remove(TKey key)
        {
            if (key != null)
                return base.Remove(key);
            // Reports whether a null key existed before clearing it, so removing it twice returns
            // true and then false.
            var had = hasNullKey;
            hasNullKey = false;
            nullKeyValue = default(TValue);
            return had;
        }
    }
}
