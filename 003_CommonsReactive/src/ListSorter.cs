/*
 * Keeps Target a sorted copy of Source, ordered by a compiled key, ascending or descending.
 * sortedKeys holds the items under each key and gives each item's insert position. The keys
 * dictionary remembers the key each item was sorted under. Start fills both, writes Target in key
 * order and then subscribes to ListChanged. A changed item is re-sorted only when the key selector
 * is a plain member access and the changed property has that member's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using Commons.Foundation.Collections;
using Commons.Foundation;

namespace Commons.Reactive {
  public class ListSorter<TSource, TKey> {

    EList<TSource> source;
    EList<TSource> target;
    MultiValueSortedList<TKey, TSource> sortedKeys;
    Func<TSource, TKey> compiledKeySelector;
    Dictionary<TSource, TKey> keys = new Dictionary<TSource, TKey>();
    bool descending;
    Expression<Func<TSource, TKey>> keySelector;

    public ListSorter(EList<TSource> source, EList<TSource> target, Expression<Func<TSource, TKey>> keySelector, bool descending = false) {
      this.source = source;
      this.target = target;
      this.descending = descending;
      sortedKeys = new MultiValueSortedList<TKey, TSource>(descending);
      this.keySelector = keySelector;
      this.compiledKeySelector = (Func<TSource, TKey>)keySelector.Compile();
      target.Sources.Add(source);
      source.Targets.Add(target);
    }


    private void Source_ListChanged(object sender, ListChangedEventArgs e) {
      LoopPreventor.Check(source, target, null, () => {
        if (e.ListChangedType == ListChangedType.ItemAdded) {
          var c = source[e.NewIndex];
          var key = compiledKeySelector(c);
          Add(c, key);
        } else if (e.ListChangedType == ListChangedType.ItemDeleted) {
          var removedItem = (TSource)source.RecentlyRemovedObject;
          // The stored key is used, because the selector may now return a different value for the
          // item.
          var key = keys[removedItem];
          Remove(removedItem, key);
        } else if (e.ListChangedType == ListChangedType.ItemChanged) {
          if (keySelector.IsMemberExpression()) {
            TSource c = source[e.NewIndex];
            // Changes to other properties leave the item where it is.
            if (e.PropertyDescriptor.Name == keySelector.GetPropertyName()) {
              var oldKey = keys[c];
              var key = compiledKeySelector(c);
              Remove(c, oldKey);
              Add(c, key);
            }
          }
        }
      });
    }

    private void Add(TSource o, TKey key) {
      // Dictionary.Add throws ArgumentException on a repeated item, so each item may occur in
      // Source only once.
      keys.Add(o, key);
      sortedKeys.AddItem(key, o);
      // The position is read after the item has been added to sortedKeys, so it is the item's
      // final index in Target.
      target.Insert(sortedKeys.IndexOfKeyValue(key, o), o);
    }

    private void Remove(TSource o, TKey key) {
      keys.Remove(o);
      sortedKeys.RemoveItem(key, o);
      target.Remove(o);
    }

    public void Start() {
      foreach (var c in source) {
        var key = compiledKeySelector(c);
        keys.Add(c, key);
        sortedKeys.AddItem(key, c);
      }
      // In descending mode the key order is reversed here while initial filling, as the sorted
      // list keeps its keys ascending in both modes.
      foreach (var key in !descending ? sortedKeys.Keys : sortedKeys.Keys.Reverse())
        target.AddRange(sortedKeys[key]);
      source.ListChanged += Source_ListChanged;
    }

  }
}
