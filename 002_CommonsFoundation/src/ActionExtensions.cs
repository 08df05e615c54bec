/*
 * Invokes an optional delegate only when it is set, so callers can fire callbacks without a
 * separate null check. Each overload passes its arguments through unchanged.
 */
using System;

namespace Commons.Foundation
{
    public static class ActionExtensions
    {
        public static void Call(this Action action)
        {
            // A null action does nothing and throws no exception.
            if (action != null)
                action();
        }
        public static void Call<T>(this Action<T> action, T t)
        {
            if (action != null)
                action(t);
        }
        public static void Call<T1,T2>(this Action<T1, T2> action, T1 t1, T2 t2)
        {
            if (action != null)
                action(t1, t2);
        }
        public static void Call<T1, T2, T3>(this Action<T1, T2, T3> action, T1 t1, T2 t2, T3 t3)
        {
            if (action != null)
                action(t1, t2, t3);
        }
    }
}
