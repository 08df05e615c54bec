using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Reactive
{
    public static class EListInsertExtensions
    {
        /// <summary>
        /// Inserts item where its position in source puts it: right after the target item made from
        /// the nearest earlier source item (selector gives the target items of a source item; by
        /// default the item itself). With no such item it goes to insertIndex, or else the front.
        /// </summary>
        public static void Insert(this EList target, object item, IEnumerable source, Func<object, IEnumerable<object>> selector = null, int? insertIndex = null)
        {
            var index = source.Cast<object>()
                .TakeWhile(o => !Equals(o, item))
                .Reverse()
                .SelectMany(o => selector != null ? selector(o).Reverse() : new[] { o })
                .Select(o => target.IndexOf(o) + 1)
                .FirstOrDefault(i => i > 0);
            target.Insert(index > 0 ? index : insertIndex ?? 0, item);
        }
    }
}
