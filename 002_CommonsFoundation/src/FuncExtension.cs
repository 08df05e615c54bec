/*
 * Treats a missing predicate as accepting everything, so null means no filter.
 */
using System;

namespace Commons.Foundation
{
    public static class FuncExtension
    {
        public static bool Evaluate<T>(this Func<T, bool> func, T t)
        {
            return func == null || func(t);
        }
    }
}
