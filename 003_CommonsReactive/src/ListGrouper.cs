/*
 * Groups Source items by a compiled key into one result per distinct key in Target. Each result is
 * built by resultSelector from the key and an EList holding that group's items. The keys
 * dictionary records the key each item was filed under, so a changed item can be found under its
 * old key. Start files the existing items and then subscribes to ListChanged. A group is created
 * with its first item and dropped when it becomes empty, unless its key was registered through
 * AddEmptyGroup. The two-type-argument subclass produces Grouping results and re-files a group
 * when its Key property changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons.Foundation;
using System.ComponentModel;
using System.Linq.Expressions;
using Commons.Foundation.Collections;

namespace Commons.Reactive {
  public class ListGrouper<TSource, TKey, TResult> : IGrouper {

    EList Source;
    EList<TResult> Target;
    Func<TSource, TKey> compiledKeySelector;
    /// <summary>
    /// Holds the key each item was filed under. After a change, the selector already returns the
    /// new key, so the old key can only be read from here.
    /// </summary>
    Dictionary<TSource, TKey> keys = new Dictionary<TSource, TKey>();
    Func<TKey, EList<TSource>, TResult> resultSelector;

    protected EDictionary<TKey, TResult> groups = new EDictionary<TKey, TResult>();
    protected EDictionary<TKey, EList<TSource>> groupItems = new EDictionary<TKey, EList<TSource>>();
    protected List<TKey> emptyGroupKeys = new List<TKey>();

    public ListGrouper(EList source, EList<TResult> target, Expression<Func<TSource, TKey>> keySelector, Func<TKey, EList<TSource>, TResult> resultSelector) {
      Source = source;
      Target = target;
      this.compiledKeySelector = (Func<TSource, TKey>)keySelector.Compile();
      this.resultSelector = resultSelector;
      Target.Sources.Add(Source);
      Source.Targets.Add(Target);
    }

    public void Start() {
      foreach (TSource item in Source)
        Add(item);
      Source.ListChanged += Source_ListChanged;
    }

    void Source_ListChanged(object sender, ListChangedEventArgs e) {
      LoopPreventor.Check(Source, Target, null, () => {
        if (e.ListChangedType == ListChangedType.ItemAdded) {
          var c = (TSource)Source[e.NewIndex];
          Add(c);
        } else if (e.ListChangedType == ListChangedType.ItemDeleted) {
          var removedItem = (TSource)Source.RecentlyRemovedObject;
          // For a deleted item, the group is located by running the selector on it again.
          var key = compiledKeySelector(removedItem);
          Remove(removedItem, key);
        } else if (e.ListChangedType == ListChangedType.ItemChanged) {
          var changedItem = (TSource)Source[e.NewIndex];
          var oldKey = keys[changedItem];
          var key = compiledKeySelector(changedItem);
          // The item moves only when the key really differs under Object.Equals. Remove deletes
          // the item's keys entry and AddItem does not add one, so the entry is stored again here.
          if (!Object.Equals(oldKey, key)) {
            Remove(changedItem, oldKey);
            AddItem(changedItem, key);
            keys[changedItem] = key;
          }
        }
      });
    }

    private void Remove(TSource o, TKey key) {
      keys.Remove(o);
      if (groups.ContainsKey(key)) {
        var l = groupItems[key];
        l.Remove(o);
        // If group "A" loses its last item, it is removed from both dictionaries and from Target.
        // This does not happen when "A" was registered as an empty group.
        if (l.Count == 0 && !emptyGroupKeys.Contains(key)) {
          var group = groups[key];
          groups.Remove(key);
          groupItems.Remove(key);
          Target.Remove(group);
        }
      }
    }

    private void Add(TSource o) {
      var key = compiledKeySelector(o);
      // Dictionary.Add throws ArgumentException when the same item is added twice, so each item
      // may appear in Source only once.
      keys.Add(o, key);
      AddItem(o, key);
    }

    private void AddItem(TSource o, TKey key) {
      EList<TSource> l;
      if (groups.ContainsKey(key))
        l = groupItems[key];
      else
        l = AddGroup(key);
      l.Insert(o, Source);
    }

    protected EList<TSource> AddGroup(TKey key) {
      EList<TSource> l = new EList<TSource>(false);
      var group = resultSelector(key, l);
      // The subclass hook runs before the group is published to Target.
      SubscribeKeyChange(group);
      Target.Add(group);
      groups.Add(key, group);
      groupItems.Add(key, l);
      return l;
    }

    protected virtual void SubscribeKeyChange(TResult result) {
    }

    /// <summary>
    /// The key is cast to TKey, and the group is created at once with no items. Because the key is
    /// listed in emptyGroupKeys, the group stays when it later empties.
    /// </summary>
    public void AddEmptyGroup(object key) {
      var k = (TKey)key;
      emptyGroupKeys.Add(k);
      AddGroup(k);
    }
  }

  public class ListGrouper<TSource, TKey> : ListGrouper<TSource, TKey, Grouping<TKey, TSource>> {

    public ListGrouper(EList source, EList<Grouping<TKey, TSource>> target, Expression<Func<TSource, TKey>> keySelector)
      : base(source, target, keySelector, (key, l) => new Grouping<TKey, TSource>
      (key, l)) {
    }

    protected override void SubscribeKeyChange(Grouping<TKey, TSource> grouping) {
      // When a group's Key changes, its result and item list are moved from the old key to the new
      // one in both dictionaries, so later lookups by the new key find them.
      grouping.SubscribePropertyChanged(g => g.Key, () => grouping.Key, (obj, oldValue) => {
        var list = groupItems[oldValue];
        groups.Remove(oldValue);
        groupItems.Remove(oldValue);
        groups.Add(obj.Key, grouping);
        groupItems.Add(obj.Key, list);
      });
    }
  }
}
