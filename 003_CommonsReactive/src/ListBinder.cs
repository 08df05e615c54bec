/*
 * Makes an IBindingList hold the same items as an enumerable. Items it lacks are appended, then
 * items no longer in the enumerable are removed; the order of items already present is not
 * changed. Update() without arguments uses the list given to the two-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Commons.Foundation;

namespace Commons.Reactive {
  public class ListBinder<T> : IUpdater {
    private IEnumerable<T> list;
    private IBindingList bindingList;
    public ListBinder(IBindingList bindingList) {
      this.bindingList = bindingList;
    }

    public ListBinder(IEnumerable<T> list, IBindingList bindingList) : this(bindingList) {
      this.list = list;
    }

    public void Update() {
      LoopPreventor.Check(bindingList, () => {
        Update(list);
      });
    }

    public void Update(IEnumerable<T> from) {
      var bindingListValues = from.ToList();
      foreach (var item in bindingListValues) {
        // The Contains check means an item repeated in the input is added only once.
        if (!bindingList.Contains(item))
          bindingList.Add(item);
      }
      // Removals are collected here and applied after the loop, so the binding list is not changed
      // while it is being enumerated.
      var forRemoval = new List<T>();
      foreach (var item in bindingList) {
        if (!bindingListValues.Contains((T)item))
          forRemoval.Add((T)item);
      }
      foreach (var item in forRemoval)
        bindingList.Remove(item);
    }
  }
}
