/*
 * Removes every element equal to an item from a Queue by copying the rest into a new queue and
 * refilling the original in order; an optional hook may first seed items that end up ahead of the
 * kept ones.
 */
using System;
using System.Collections.Generic;

namespace Commons.Foundation
{
    public static class QueueExtensions
    {
        public static void Remove<T>(this Queue<T> queue, T item)
        {
            Remove(queue, item, null);
        }

        public static void Remove<T>(this Queue<T> queue, T item, Action<Queue<T>> hook)
        {
            Queue<T> Q = new Queue<T>();
            if (hook != null)
                hook(Q);
            foreach (T i in queue)
                if (!i.Equals(item))
                    Q.Enqueue(i);
            // Clearing and refilling keeps the same Queue instance, so references to it, including
            // ones used as a lock, stay valid.
            queue.Clear();
            foreach (T i in Q)
                queue.Enqueue(i);
        }
    }
}
