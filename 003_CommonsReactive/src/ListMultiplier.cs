/*
 * Flattens a list: each element of each source item's collection becomes one TResult in Target,
 * made by resultSelector from the pair. Start builds the source/element pairs lazily and hands
 * them to SelectManyTo, which fills Target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Reactive {
  public class ListMultiplier<TSource, TCollection, TResult> {

    EList<TSource> Source;
    EList<TResult> Target;
    Func<TSource, IEnumerable<TCollection>> collectionSelector;
    Func<TSource, TCollection, TResult> resultSelector;

    public ListMultiplier(EList<TSource> source, EList<TResult> target, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TSource, TCollection, TResult> resultSelector) {
      this.Source = source;
      this.Target = target;
      this.resultSelector = resultSelector;
      this.collectionSelector = collectionSelector;
      target.Sources.Add(source);
    }

    public void Start() {
      var pairList = Source.SelectMany(source => {
        // The cast requires collectionSelector to return an EList<TCollection>. Any other
        // IEnumerable throws InvalidCastException when the pairs are enumerated.
        var l = (EList<TCollection>)collectionSelector(source);
        return l.Select(collection => new KeyValuePair<TSource, TCollection>(source, collection));
      });
      pairList.SelectManyTo(Target, pair => new List<TResult> {
        resultSelector(pair.Key, pair.Value) 
      } );
    }
  }
}
