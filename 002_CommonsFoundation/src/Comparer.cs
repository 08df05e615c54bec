/*
 * Wraps a Comparison delegate so it can be passed where either the generic or the non-generic
 * comparer interface is expected; both Compare overloads call the same delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Commons.Foundation
{
    public class Comparer<T> : IComparer<T>, IComparer
    {
        private Comparison<T> comparision;

        public Comparer(Comparison<T> comparision)
        {
            this.comparision = comparision;
        }

        public int Compare(object x, object y)
        {
            // Both arguments are cast to T, so objects of another type throw InvalidCastException.
            return comparision((T)x, (T)y);
        }

        public int Compare(T x, T y)
        {
            return comparision(x, y);
        }
    }
}
