/*
 * Set list that keeps source items present in at least one second list.
 */
using System;
using System.Linq;

namespace Commons.Reactive
{
    public class IntersectedList<T> : SetList<T>
    {
        public IntersectedList()
        {
            Initialize();
        }

        private void Initialize()
        {
            // With no second lists Any is false, so no item passes.
            predicate = obj => secondLists.Any(list => list.Contains(obj));

            // Appends an item from a second list only if a source list holds it and it is not
            // already here.
            secondAddAction = obj =>
                    {
                        if (!this.Contains(obj) && sourceLists.Any(list => list.Contains(obj)))
                            this.Add(obj);
                    };

            // += adds to any delegate already in secondRemoveAction instead of replacing it; the
            // item leaves only when no second list still holds it.
            secondRemoveAction += obj =>
                    {
                        if (!secondLists.Any(list => list.Contains(obj)))
                            base.Remove(obj);
                    };
        }


        #region AddIntersect Methods

        public void AddIntersect(System.Collections.Generic.IEnumerable<T> intersectList)
        {
            AddSecond(intersectList);
        }

        public void AddIntersect(object intersect)
        {
            AddSecond(intersect);
        }

        #endregion AddIntersect Methods
    }
}
