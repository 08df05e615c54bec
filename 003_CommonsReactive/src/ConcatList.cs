/*
 * Set list whose predicate accepts every object.
 */
namespace Commons.Reactive
{
    public class ConcatList<T> : SetList<T>
    {
        public ConcatList()
        {
            Initialize();
        }

        private void Initialize()
        {
            predicate = obj => true;
        }
    }
}
