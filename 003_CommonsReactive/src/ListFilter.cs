/*
 * Keeps Target filled with the Source items that pass the predicate, each passed through Converter
 * when one is set. Start copies the current matches, unless InitializeTarget is false, and then
 * subscribes to Source.ListChanged; the handler responds to add, delete and change events. Update
 * re-checks every source item at once. Target holds converted objects, so every lookup and removal
 * converts the source item first. Disable and Enable detach and re-attach the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons.Foundation;
using System.ComponentModel;
using Commons.Foundation.Collections;

namespace Commons.Reactive {
  public class ListFilter<T> : IInterruptable, IUpdater {

    private Func<object, bool> predicate;
    EList Source;
    EList Target;
    /// <summary>
    /// When set, the initial matches are placed at consecutive positions from this index: with
    /// InsertIndex 3 and three matches, they go to 3, 4 and 5.
    /// </summary>
    public int? InsertIndex;
    public Func<object, object> Converter;
    /// <summary>
    /// When false, Start skips the initial copy and only subscribes to changes.
    /// </summary>
    public bool InitializeTarget = true;

    public ListFilter(EList source, EList target, Func<object, bool> predicate) {
      this.predicate = predicate;
      this.Source = source;
      this.Target = target;
      target.Sources.Add(source);
      // The target is registered as a dependent of the source only when the source has a Targets
      // list.
      if (source.Targets != null)
        source.Targets.Add(target);
    }

    private void ListChangedHandler(object sender, ListChangedEventArgs e) {
      LoopPreventor.Check(Source, Target, null, () => {
        if (e.ListChangedType == ListChangedType.ItemAdded) {
          var addedObj = this.Source[e.NewIndex];
          if (predicate(addedObj)) {
            T c = (T)addedObj;
            InsertItem(Source, Target, c, predicate);
          }
        } else if (e.ListChangedType == ListChangedType.ItemDeleted) {
          // The deleted item is no longer at NewIndex, so it is read from RecentlyRemovedObject.
          var removedItem = (T)Source.RecentlyRemovedObject;
          Target.Remove(Convert(removedItem));
        } else if (e.ListChangedType == ListChangedType.ItemChanged) {
          var obj = this.Source[e.NewIndex];
          // if the source object is currently being inserted, the change event shouldn't be handled
          if (Source.CurrentlyInsertingObject == obj)
            return;
          T c = (T)obj;
          // A changed item that now passes is inserted if it is missing, and one that no longer
          // passes is removed if present.
          if (predicate(obj)) {
            if (!Target.Contains(Convert(c)))
              InsertItem(Source, Target, c, predicate);
          } else {
            var converted = Convert(c);
            if (Target.Contains(converted))
              Target.Remove(converted);
          }
        }
      });
    }

    private void InsertItem(EList list, EList target, T itemToInsert, Func<object, bool> predicate) {
      var newObject = (object)itemToInsert;
      newObject = Convert(newObject);
      target.Insert(newObject, list.Cast<object>(), (x) => {
        var l = new List<object>();
        if (predicate(x))
          l.Add(x);
        return l;
      }, InsertIndex);
    }

    public void Start() {
      if (InitializeTarget) {
        LoopPreventor.Check(Source, Target, null, () => {
          var i = 0;
          foreach (var item in Source) {
            if (predicate(item)) {
              if (InsertIndex.HasValue)
                Target.Insert(InsertIndex.Value + i++, Convert(item));
              else
                Target.Add(Convert(item));
            }
          }
        });
      }
      this.Source.ListChanged += ListChangedHandler;
    }

    public void Enable() {
      // Each += adds another subscription, so Enable belongs after a Disable; Start has already
      // attached the handler once.
      this.Source.ListChanged += ListChangedHandler;
    }
    public void Disable() {
      this.Source.ListChanged -= ListChangedHandler;
    }

    public void Update() {
      foreach (T item in this.Source) {
        // The predicate result and the membership test are taken before the change runs. Insertion
        // therefore uses an always-true predicate, because the match has already been checked.
        var p = predicate(item);
        var c = Target.Contains(Convert(item));
        LoopPreventor.Check(Source, Target, null, () => {
          if (p && !c) {
            InsertItem(Source, Target, (T)item, o => true);
          } else if (!p && c) {
            Target.Remove(Convert(item));
          }
        });
      }
    }

    private object Convert(object newObject) {
      if (Converter != null)
        newObject = Converter(newObject);
      return newObject;
    }
  }
}
