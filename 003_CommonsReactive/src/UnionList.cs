/*
 * A SetList whose predicate admits an item only if the list does not already contain it.
 */
namespace Commons.Reactive {
  public class UnionList<T> : SetList<T> {

    public UnionList() {
      Initialize();
    }

    private void Initialize() {
      predicate = delegate(T obj) {
        return !Contains(obj);
      };
    }
  }
}
