using System;
using System.Linq;

namespace Commons.Reactive {
  /// <summary>
  /// Used to create lists of various handy sizes, for example to display within a DataGridView. 
  /// In order to be dynamic, this class provides default behaviour for bubbling up/down of
  /// inserts/removals, operating on a source store. 
  /// </summary>
  public class ListWindow<T> {

    EList<T> source;
    EList<T> target;
    int fromIndex;
    int? toIndex;

    public ListWindow(EList<T> source, EList<T> target, int fromIndex, int? toIndex = null) {
      this.source = source;
      this.fromIndex = fromIndex;
      this.toIndex = toIndex;
      this.target = target;
    }


    /// <summary>
    /// Copies the source range [fromIndex, toIndex) into the target and then follows inserts and
    /// removals by shifting the window.
    /// </summary>
    public void Start() {
      var to = Math.Min(toIndex ?? source.Count, source.Count);
      for (int i = fromIndex; i < to; i++) {
        target.Add(source[i]);
      }

      source.ItemInserted += delegate(T item, EList<T> list, int index) {
        int endIndex = toIndex ?? source.Count;
        bool inRange = index >= fromIndex && index < endIndex;
        bool isOutOfReach = index < fromIndex;
        int targetToIndex = endIndex - fromIndex;
        int targetInsertIndex = index - fromIndex;
        // An insert before the window shifts every item right by one, so the item now at fromIndex
        // enters the window at its front.
        if (isOutOfReach) {
          if (source.Count > fromIndex)
            target.Insert(0, source[fromIndex]);
        }
        if (inRange || targetInsertIndex == 0) {
          target.Insert(targetInsertIndex, item);
        }
        // With a fixed end, the window holds at most toIndex minus fromIndex items; overflow falls
        // off the end.
        if (toIndex.HasValue && target.Count > targetToIndex) {
          target.RemoveAt(targetToIndex);
        }
      };

      source.ItemRemovedFrom += delegate(T item, EList<T> list, int index) {
        int endIndex = toIndex ?? source.Count + 1; // Count no longer holds the removed item
        bool inRange = index >= fromIndex && index < endIndex;
        bool isOutOfReach = index < fromIndex;
        int targetIndex = index - fromIndex;
        if (isOutOfReach)
          TargetRemoveAt(0);
        if (inRange || targetIndex == 0) {
          TargetRemoveAt(targetIndex);
        }
        // A removal at or before the end pulls the next source item into the window's last slot,
        // if one exists.
        if (toIndex.HasValue && index < toIndex && source.Count >= endIndex) {
          target.Add(source[endIndex - 1]);
        }
      };
    }

    private void TargetRemoveAt(int index) {
      if (target.Count > index)
        target.RemoveAt(index);
    }

  }
}
