/*
 * Holds named FIFO queues whose dequeue order comes from a DependencyHandler: GetNextItem walks
 * queue names in the handler's sorted order and dequeues from the first enabled queue that has
 * items. A queue is disabled while it has at least one recorded reason, and disabling or enabling
 * a queue applies the same reason to all its dependents. Each queue's own lock guards changes to
 * it, and the lock on the queues dictionary covers Clear and GetNextItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Foundation
{
    /// <summary>you add items to queues with different priority. Items in queues will be dequeued by their queue priorities</summary>
    public class PriorityQueue<T>
    {
        Dictionary<string, Queue<T>> queues = new Dictionary<string, Queue<T>>();
        DependencyHandler dependencyHandler = new DependencyHandler();
        /// <summary>
        /// Maps a queue name to the reasons it is disabled; duplicates are kept, so the same reason
        /// given twice needs two enables.
        /// </summary>
        MultiValueDictionary<string, string> disabledQueues = new MultiValueDictionary<string, string>();

        public void AddQueue(string queueName)
        {
            AddQueue(queueName, null);
        }

        public void DisableQueue(string queueName)
        {
            // Uses a default reason that EnableQueue(queueName) removes again.
            DisableQueue(queueName, "");
        }

        public void DisableQueue(string queueName, string reason)
        {
            disabledQueues.AddItem(queueName, reason);
            foreach (string dependent in dependencyHandler.GetAllDependents(queueName))
                disabledQueues.AddItem(dependent, reason);
        }

        public void EnableQueue(string queueName)
        {
            EnableQueue(queueName, "");
        }

        public void EnableQueue(string queueName, string reason)
        {
            // Removes one occurrence of the reason from the queue and its dependents; the queue
            // stays disabled while any other reason remains.
            disabledQueues.RemoveItem(queueName, reason);
            foreach (string dependent in dependencyHandler.GetAllDependents(queueName))
                disabledQueues.RemoveItem(dependent, reason);
        }

        /// <summary>
        /// Dictionary.Add throws for a queue name already present.
        /// </summary>
        public void AddQueue(string queueName, string dependentTo)
        {
            dependencyHandler.AddDependency(queueName, dependentTo);
            queues.Add(queueName, new Queue<T>());
        }

        public void AddItem(string queueName, T item)
        {
            // Throws KeyNotFoundException for an unknown queue name.
            Queue<T> itemQueue = queues[queueName];
            lock (itemQueue)
                itemQueue.Enqueue(item);
        }

        public void Clear()
        {
            lock (queues)
            {
                queues.Clear();
                dependencyHandler.Clear();
                disabledQueues.Clear();
            }
        }

        public void RemoveItem(string queueName, T item)
        {
            Queue<T> queue = queues[queueName];
            FilterQueue(queue, item, null);
        }

        /// <summary>
        /// Rebuilds the queue without any element equal to item while holding the queue's lock; the
        /// hook can seed items ahead of the rest, as MoveToFirst does.
        /// </summary>
        void FilterQueue(Queue<T> queue, T item, Action<Queue<T>> hook)
        {
            lock (queue)
                queue.Remove(item, hook);
        }

        public T[] GetQueueItems(string queueName)
        {
            Queue<T> queue = queues[queueName];
            lock (queue)
                return queue.ToArray();
        }

        /// <summary>get item from a non-disabled queue</summary>
        public object GetNextItem()
        {
            lock (queues)
            {
                foreach (string queueName in dependencyHandler.GetSortedItems())
                {
                    // A queue whose reason list is empty is treated as enabled.
                    if (disabledQueues.ContainsKey(queueName) && disabledQueues[queueName].Count > 0)
                        continue;
                    Queue<T> queue = queues[queueName];
                    lock (queue)
                        if (queue.Count > 0)
                            return queue.Dequeue();
                }
            }
            // Null when every enabled queue is empty; the result is typed object, so a T value
            // comes back boxed and needs a cast.
            return null;
        }

        public bool ItemsRemained(string queueName)
        {
            // Unknown names return false instead of throwing.
            if (!queues.ContainsKey(queueName))
                return false;

            Queue<T> queue = queues[queueName];
            lock (queue)
                return queue.Count > 0;
        }

        public void MoveToFirst(string queueName, T item)
        {
            MoveToFirst(queues[queueName], item);
        }

        /// <summary>
        /// Removes every copy of item and enqueues one copy at the head, even when item was not in
        /// the queue.
        /// </summary>
        public void MoveToFirst(Queue<T> queue, T item)
        {
            FilterQueue(queue, item, temp => temp.Enqueue(item));
        }

        public IEnumerable<Queue<T>> GetQueues()
        {
            return queues.Values;
        }
    }
}
