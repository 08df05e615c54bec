/*
 * Declares a list contract that extends IBindingList and IUpdatable with links to source
 * enumerables and target lists, a tag and name, moving by index and delta, per-item events
 * carrying the list and sometimes an index or string, and properties for the most recently
 * inserted and removed objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Commons.Reactive
{
    public interface EList : IBindingList, IUpdatable
    {
        object RecentlyRemovedObject { get; }
        object RecentlyInsertedObject { get; }
        object CurrentlyInsertingObject { get; }
        object Tag { get; set; }
        IEnumerable Source { get; }
        EList<IEnumerable> Sources { get; set; }
        EList<EList> Targets { get; set; }
        /// <summary>
        /// Redeclares IUpdatable.Update, so one public Update method on an implementing class
        /// satisfies both interfaces.
        /// </summary>
        void Update();
        string ListName { get; set; }
        int ListID { get; }
        int Move(int index, int delta);
        event Action<object, EList> ObjectAdded;
        event Action<object, EList> ObjectRemoved;
        event Action<object, EList, int> ObjectInserted;
        event Action<object, EList, int> ObjectRemovedFrom;
        event Action<object, EList, string> ObjectChanged;
        event Action<object, EList, int, string> ObjectChangedAtIndex;
        bool PostponeItemAddedCall { set; }
        void ItemAddCompleted();
    }
}
