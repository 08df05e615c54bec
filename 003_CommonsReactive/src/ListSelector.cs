/*
 * Maps each Source item to a sub-list of results and keeps Target as the concatenation of those
 * sub-lists in source order. Each sub-list is one source of the UnionList targetObjects,
 * index-aligned with Source. A ListFilter with an always-true predicate copies that union into
 * Target. Results come from exactly one of selector, mapper or valueContainerMapper. Change events
 * rerun the mapper in place; in selector mode, changes are ignored. The reverse field links to the
 * opposite-direction selector, so that an insert or removal handled by one keeps the other's union
 * aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Commons.Foundation;
using Commons.Foundation.Collections;

namespace Commons.Reactive {
  public class ListSelector<TSource, TResult> {
    protected EList Source;
    protected EList Target;
    private Func<TSource, IEnumerable<TResult>> selector;
    private System.Action<TSource, EList<TResult>> mapper;
    private Action<TSource, IValueContainer<TResult>> valueContainerMapper;
    private ListFilter<TResult> filter;
    internal ListSelector<TResult, TSource> reverse;

    private void ListChangedHandler(object sender, ListChangedEventArgs e) {
      LoopPreventor.Check(Source, Target, null, () => {
        if (e.ListChangedType == ListChangedType.ItemAdded) {
          var obj = (TSource)Source[e.NewIndex];
          var newValues = Convert(obj);
          // The results are inserted at the source item's own index, so source list i of the union
          // always belongs to Source[i].
          targetObjects.InsertSource(e.NewIndex, newValues);
          if (reverse != null) {
            reverse.UpdateTargetObjects(e);
          }
        } else if (e.ListChangedType == ListChangedType.ItemDeleted) {
          targetObjects.RemoveSource(targetObjects.GetSource(e.NewIndex));
          if (reverse != null) {
            reverse.UpdateTargetObjects(e);
          }
        } else if (e.ListChangedType == ListChangedType.ItemChanged) {
          if (mapper != null) {
            var obj = (TSource)Source[e.NewIndex];
            var target = (IEnumerable<TResult>)targetObjects.GetSource(e.NewIndex);
            mapper(obj, (EList<TResult>)target);
          } else if (valueContainerMapper != null) {
            var obj = (TSource)Source[e.NewIndex];
            var target = (EList<TResult>)targetObjects.GetSource(e.NewIndex);
            // The container is seeded with the current first result. If the mapper leaves a
            // different value, that result is replaced: with 5 present and the mapper setting 6, 5
            // is removed and 6 is added.
            var valueContainer = new ValueContainer<TResult>(target.ElementAt(0));
            valueContainerMapper(obj, valueContainer);
            if (!target.ElementAt(0).Equals(valueContainer.Value)) {
              target.RemoveAt(0);
              target.Add(valueContainer.Value);
            }
          }
        }
      });
    }

    /// <summary>
    /// Called by the opposite selector after it handles an add or delete on its Source, which is
    /// this selector's Target. The object already sits in Target, so only the union bookkeeping is
    /// updated, at the same index, inside an Interrupt on filter.
    /// </summary>
    internal void UpdateTargetObjects(ListChangedEventArgs e) {
      if (Target.RecentlyInsertedObject != null) {
        using (new Interrupt(filter)) {
          EList<TResult> l = new EList<TResult>(false) { (TResult)Target.RecentlyInsertedObject };
          targetObjects.InsertSource(e.NewIndex, l);
        }
      }
      if (Target.RecentlyRemovedObject != null) {
        using (new Interrupt(filter)) {
          targetObjects.RemoveSource(targetObjects.GetSource(e.NewIndex));
        }
      }
    }

    private IEnumerable<TResult> Convert(TSource source) {
      IEnumerable<TResult> newValues;
      if (mapper != null) {
        var l2 = new EList<TResult>(false);
        mapper(source, l2);
        newValues = l2;
      } else if (valueContainerMapper != null) {
        var l = new EList<TResult>(false);
        var valueContainer = new ValueContainer<TResult>();
        valueContainerMapper(source, valueContainer);
        l.Add(valueContainer.Value);
        newValues = l;
      } else {
        newValues = selector(source);
      }
      return newValues;
    }

    public bool InitializeTarget = true;

    /// <summary>
    /// Holds one source list per Source item, in Source order.
    /// </summary>
    UnionList<TResult> targetObjects = new UnionList<TResult>();

    public ListSelector(EList source, EList target, Func<TSource, IEnumerable<TResult>> selector)
      : this(source, target) {
      this.selector = selector;
    }

    public ListSelector(EList<TSource> source, EList<TResult> target, Action<TSource, TResult> mapper)
      : this(source, target) {
      // Adapts a single-result mapper. The first existing result is updated in place; otherwise a
      // new one is created through the public parameterless constructor that
      // Activator.CreateInstance requires.
      this.mapper = (obj, results) => {
        if (results.Count != 0)
          mapper(obj, results.ElementAt(0));
        else {
          var newResult = (TResult)Activator.CreateInstance(typeof(TResult));
          mapper(obj, newResult);
          results.Add(newResult);
        }
      };
    }

    public ListSelector(EList<TSource> source, EList<TResult> target, Action<TSource, EList<TResult>> mapper)
      : this(source, target) {
      this.mapper = mapper;
    }

    public ListSelector(EList source, EList target, Action<TSource, IValueContainer<TResult>> mapper)
      : this(source, target) {
      this.valueContainerMapper = mapper;
    }

    private ListSelector(EList source, EList target) {
      Source = source;
      Target = target;
      target.Sources.Add(source);
      source.Targets.Add(target);
    }

    public void Start() {
      foreach (var item in Source)
        targetObjects.AddSource(Convert((TSource)item));
      // The union is filled before the filter is created, so the filter's start copies everything
      // into Target unless InitializeTarget is false. The flag is then reset, and the handler is
      // attached only afterwards.
      filter = new ListFilter<TResult>(targetObjects, Target, o => true);
      if (!InitializeTarget)
        filter.InitializeTarget = false;
      filter.Start();
      filter.InitializeTarget = true;
      this.Source.ListChanged += ListChangedHandler;
    }
  }
}
