using System;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Foundation
{
    /// <summary>
    /// Runs an action unless a check over the same objects is already running on this thread, so
    /// lists that update each other stop instead of echoing a change back without end.
    /// </summary>
    public static class LoopPreventor
    {
        [ThreadStatic]
        private static List<object[]> running;

        public static void Check(object obj, Action action)
        {
            Check(obj, null, null, action);
        }

        public static void Check(object obj1, object obj2, object obj3, Action action)
        {
            var keys = new[] { obj1, obj2, obj3 }.Where(o => o != null).ToArray();
            if (running == null)
                running = new List<object[]>();
            if (running.Any(r => r.Length == keys.Length && r.All(keys.Contains)))
                return;

            running.Add(keys);
            try
            {
                action();
            }
            finally
            {
                running.Remove(keys);
            }
        }
    }
}
