/*
 * An EqualityComparer whose equality test and hash can each be supplied as a delegate. Whichever
 * public field is left null falls back to the object's own Equals or GetHashCode.
 */
using System;
using System.Collections.Generic;

namespace Commons.Foundation
{
    public class GenericEqualityComparer<T> : EqualityComparer<T>
    {
        /// <summary>
        /// These are public fields, so they can be replaced after construction. Hash-based
        /// collections already holding items would then keep stale buckets.
        /// </summary>
        public Func<T, T, bool> Comparison;
        public Func<T, int> HashCode;

        public GenericEqualityComparer(){}

        public GenericEqualityComparer(Func<T, T, bool> comparison, Func<T, int> hashCode)
        {
            Comparison = comparison;
            HashCode = hashCode;
        }

        public GenericEqualityComparer(Func<T, T, bool> comparison)
        {
            Comparison = comparison;
        }

        public GenericEqualityComparer(Func<T, int> hashCode)
        {
            HashCode = hashCode;
        }

        public override bool Equals(T x, T y)
        {
            // The fallback calls x.Equals, so a null x throws NullReferenceException. When only
            // Comparison is given, the fallback hash must still agree with it.
            return Comparison != null ? Comparison(x, y) : x.Equals(y);
        }

        public override int GetHashCode(T obj)
        {
            // With no HashCode delegate, a null obj throws NullReferenceException.
            return HashCode != null ? HashCode(obj) : obj.GetHashCode();
        }
    }
}
