/*
 * Set list that keeps source items found in none of the second lists; Initialize sets its
 * predicate and the delegates that react to items entering or leaving a second list.
 */
using System;
using System.Linq;

namespace Commons.Reactive
{
    public class ExceptList<T> : SetList<T>
    {
        public ExceptList()
        {
            Initialize();
        }

        private void Initialize()
        {
            predicate = obj => 
                {
                    // An item passes only when no second list contains it; with no second lists
                    // every item passes, since Any over an empty sequence is false.
                    return !secondLists.Any(list => list.Contains(obj));
                };

            secondAddAction = obj => base.Remove(obj);


            secondRemoveAction = obj =>
            {
                if (!this.Contains(obj) && sourceLists.Any(list => list.Contains(obj)))
                    this.Insert(sourceLists.First(list => list.Contains(obj)), obj);
            };
        }

        #region AddExcept Methods

        public void AddExcept(System.Collections.Generic.IEnumerable<T> except)
        {
            AddSecond(except);
        }

        public void AddExcept(object except)
        {
            AddSecond(except);
        }

        #endregion AddExcept Methods
    }
}
