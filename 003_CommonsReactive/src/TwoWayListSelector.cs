/*
 * Links two lists in both directions. The base maps Source to Target, and Start builds a reverse
 * selector that maps Target back to Source with the reverse mapper. Each selector is set as the
 * other's reverse, so that each keeps the other's union aligned.
 */
using System;
using Commons.Foundation;

namespace Commons.Reactive {
  public class TwoWayListSelector<TSource, TResult> : ListSelector<TSource, TResult> {

    private Action<TResult, IValueContainer<TSource>> reveseMapperValueContainer;

    public TwoWayListSelector(EList<TSource> source, EList<TResult> target, Action<TSource, TResult> mapper, Action<TResult, IValueContainer<TSource>> reveseMapper)
      : base(source, target, mapper) {
      this.reveseMapperValueContainer = reveseMapper;
    }

    public TwoWayListSelector(EList<TSource> source, EList<TResult> target, Action<TSource, IValueContainer<TResult>> mapper, Action<TResult, IValueContainer<TSource>> reveseMapper)
      : base(source, target, mapper) {
      this.reveseMapperValueContainer = reveseMapper;
    }

    public void Start() {
      var r = new ListSelector<TResult, TSource>(Target as EList<TResult>, Source as EList<TSource>, reveseMapperValueContainer);
      r.reverse = this;
      this.reverse = r;
      base.Start();
      // The reverse selector is started after the forward one, with InitializeTarget false, so
      // Source is not filled again from Target.
      r.InitializeTarget = false;
      r.Start();
    }
  }
}
