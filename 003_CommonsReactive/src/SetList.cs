/*
 * An EList that merges several source lists in their registered order. The predicate decides
 * whether each item is admitted; UnionList uses it to skip duplicates. Source lists that are
 * ELists are followed through ItemAdded and ItemRemoved for as long as they remain in sourceLists.
 * Second lists contribute no items: their adds and removes only call secondAddAction and
 * secondRemoveAction, which must be set before any second list is added. Insert places each item
 * after the nearest preceding item already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Commons.Foundation;

namespace Commons.Reactive {
  public class SetList<T> : EList<T> {

    protected List<IEnumerable<T>> sourceLists = new List<IEnumerable<T>>();
    protected List<IEnumerable<T>> secondLists = new List<IEnumerable<T>>();
    protected Predicate<T> predicate;
    protected Action<T> secondAddAction;
    protected Action<T> secondRemoveAction;

    public SetList() : base(false) {
    }

    /// <summary>
    /// The index keeps sourceLists aligned with the caller's own positions, as ListSelector relies
    /// on.
    /// </summary>
    public void InsertSource(int index, IEnumerable list) {
      InsertSourceList(index, list.Cast<T>());
    }

    public void AddSource(IEnumerable list) {
      InsertSource(sourceLists.Count, list);
    }

    /// <summary>
    /// Wraps a single object in a one-item list, which becomes its own source.
    /// </summary>
    public void AddSource(object source) {
      var l = new EList<T>(false);
      l.Add((T)source);
      AddSourceList(l);
    }

    private void AddSourceList(IEnumerable sourceList) {
      InsertSourceList(sourceLists.Count, sourceList.Cast<T>());
    }

    private void InsertSourceList(int index, IEnumerable<T> sourceList) {
      this.sourceLists.Insert(index, sourceList);
      Sources.Add(sourceList);
      AddAll(sourceList);
      if (sourceList is EList<T>) {
        var list = ((EList<T>)sourceList);
        list.Targets.Add(this);
        list.ItemAdded += delegate(T obj, EList<T> l) {
          // RemoveSource does not detach these handlers, so this membership check is what stops a
          // removed list from changing this one.
          if (sourceLists.Contains(l)) {
            if (predicate(obj))
              Insert(l, obj);
          }
        };
        list.ItemRemoved += delegate(T obj, EList<T> l) {
          if (sourceLists.Contains(l))
            Remove(obj);
        };
      }
    }

    private void AddAll(IEnumerable<T> sourceList) {
      foreach (var c in sourceList)
        if (predicate(c))
          Insert(sourceList, c);
    }

    public void RemoveSource(IEnumerable<T> sourceList) {
      this.sourceLists.Remove(sourceList);
      // Each item of the removed list is also removed from this list.
      foreach (T c in sourceList)
        Remove(c);
    }

    public void AddSecond(IEnumerable list) {
      AddSecondList(list.Cast<T>());
    }

    public void AddSecond(object second) {
      var l = new EList<T>(false);
      l.Add((T)second);
      AddSecondList(l);
    }

    private void AddSecondList(IEnumerable<T> secondList) {
      Sources.Add(secondList);
      secondLists.Add(secondList);
      if (secondList is EList<T>) {
        var list = ((EList<T>)secondList);
        list.Targets.Add(this);
        list.ItemAdded += delegate(T obj, EList<T> l) {
          if (secondLists.Contains(l)) {
            secondAddAction(obj);
          }
        };
        list.ItemRemoved += delegate(T obj, EList<T> l) {
          if (secondLists.Contains(l)) {
            secondRemoveAction(obj);
          }
        };
      }
      foreach (var c in secondList)
        secondAddAction(c);
    }

    /// <summary>
    /// For sources [a,b] and [c,d], inserting d searches [c] and then [b,a], and inserts after c.
    /// If no candidate is present, FirstOrDefault yields default(T); when that value is not in the
    /// list, its index of -1 puts the item at 0.
    /// </summary>
    protected void Insert(IEnumerable<T> sourceList, T t) {
      var listsially = sourceLists.Take(sourceLists.IndexOf(sourceList));
      var absoluteList = listsially.Reverse().SelectMany(list => list.Reverse());
      var l = sourceList.Take(sourceList.IndexOf(t));
      var reverseList = l.Reverse();
      var concatedList = reverseList.Concat(absoluteList);
      var firstPreviousValue = concatedList.FirstOrDefault(Contains);
      Insert(IndexOf(firstPreviousValue) + 1, t);
    }


    public IEnumerable<T> GetSource(int index) {
      return sourceLists[index];
    }
  }
}
