using System;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Foundation
{
    /// <summary>
    /// Items that depend on other items. Sorted items put every item after the item it depends
    /// on, otherwise in the order they were added.
    /// </summary>
    public class DependencyHandler
    {
        readonly List<string> items = new List<string>();
        readonly Dictionary<string, string> parents = new Dictionary<string, string>();

        /// <summary>registers item; dependentTo is null for an item that depends on nothing</summary>
        public void AddDependency(string item, string dependentTo)
        {
            if (!items.Contains(item))
                items.Add(item);
            parents[item] = dependentTo;
        }

        /// <summary>items that depend on item, directly or through others</summary>
        public IEnumerable<string> GetAllDependents(string item)
        {
            List<string> result = new List<string>();
            Queue<string> pending = new Queue<string>();
            pending.Enqueue(item);
            while (pending.Count > 0)
            {
                string current = pending.Dequeue();
                foreach (string dependent in items.Where(o => parents[o] == current && !result.Contains(o) && o != item))
                {
                    result.Add(dependent);
                    pending.Enqueue(dependent);
                }
            }
            return result;
        }

        public IEnumerable<string> GetSortedItems()
        {
            List<string> sorted = new List<string>();
            foreach (string item in items)
                AddSorted(item, sorted, new HashSet<string>());
            return sorted;
        }

        void AddSorted(string item, List<string> sorted, HashSet<string> visiting)
        {
            if (sorted.Contains(item))
                return;
            if (!visiting.Add(item))
                throw new InvalidOperationException("Circular dependency: " + item);
            string parent = parents[item];
            if (parent != null && parents.ContainsKey(parent))
                AddSorted(parent, sorted, visiting);
            sorted.Add(item);
        }

        public void Clear()
        {
            items.Clear();
            parents.Clear();
        }
    }
}
