/*
 * A BindingList that turns its own ListChanged notifications into typed per-item events and
 * untyped object events. It keeps links to the lists it is derived from (Sources) and to those
 * derived from it (Targets). InsertItem and RemoveItem record the item involved, so OnListChanged,
 * which BindingList calls during those operations, can pass that item to handlers. Update walks
 * Sources and Targets, then reruns the attached updater, and a flag stops it from re-entering.
 * Sorted insertion, moves, sorting and operators built on the set-operation methods of
 * EListExtensions sit on top of this.
 */
using Commons.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Commons.Reactive
{
    public class EList<T> : BindingList<T>, EList, IList, IUpdatable
    {
        /// <summary>
        /// When isSourceOrTargetContainer is true, Sources and Targets are not created. The lists
        /// that serve as Sources and Targets pass true because otherwise each of them would build
        /// two more ELists and construction would never end. Those container lists leave both
        /// properties null.
        /// </summary>
        public EList(bool isSourceOrTargetContainer = false)
        {
            if (!isSourceOrTargetContainer)
            {
                sources = new EList<IEnumerable>(true);
                targets = new EList<EList>(true);
            }
            ListID = IdentifierHandler.NextID;
        }

        /// <summary>
        /// Builds a ListBinder over list and this list, keeps it as updater so Update can run it
        /// again, and runs it once here.
        /// </summary>
        public EList(IEnumerable<T> list)
            : this()
        {
            updater = new ListBinder<T>(list, this);
            updater.Update();
        }

        private IEnumerable source;

        private EList<EList> targets;

        private EList<IEnumerable> sources;

        /// <summary>
        /// Set here by the ListBinder constructor and by WhereTo to its ListFilter; Update runs it
        /// last.
        /// </summary>
        internal IUpdater updater = null;

        /// <summary>
        /// Set by the GroupBy methods in EListExtensions before their grouper starts; AddEmptyGroup
        /// depends on it.
        /// </summary>
        internal IGrouper grouper = null;

        #region ListID - ListName

        public int ListID { get; set; }

        public string ListName { get; set; }

        #endregion ListID - ListName

        #region Events

        #region ItemAdded

        public event Action<T, EList<T>> ItemAdded;

        public event Action<T, EList<T>, int> ItemInserted;        

        #endregion

        #region ItemRemoved

        public event Action<T, EList<T>> ItemRemoved;

        public event Action<T, EList<T>, int> ItemRemovedFrom;   

        #endregion

        #region ItemChanged

        public event Action<T, EList<T>, string> ItemChanged;

        public event Action<T, EList<T>, int, string> ItemChangedAtIndex;

        #endregion

        #endregion Events

        #region Object Events

        public event Action<object, EList> ObjectAdded;

        public event Action<object, EList> ObjectRemoved;

        public event Action<object, EList, int> ObjectInserted;

        public event Action<object, EList, int> ObjectRemovedFrom;    

        public event Action<object, EList, string> ObjectChanged;

        public event Action<object, EList, int, string> ObjectChangedAtIndex;

        #endregion

        #region Source - Sources

        public object Tag { get; set; }

        public IEnumerable Source
        {
            get
            {
                // Reads the first entry of Sources. An empty Sources throws
                // ArgumentOutOfRangeException, and on container lists built with true sources is
                // null.
                return sources[0];
            }
        }

        public EList<IEnumerable> Sources
        {
            get
            {
                return sources;
            }
            set
            {
                this.sources = value;
            }
        }

        #endregion

        #region Targets
        public EList<EList> Targets
        {
            get { return targets; }
            set { this.targets = value; }
        }
        #endregion

        #region RecentlyRemoved

        protected T recentlyRemoved = default(T);

        public T RecentlyInserted
        {
            get { return recentlyInserted; }
        }

        public object RecentlyInsertedObject
        {
            get { return recentlyInserted; }
        }

        public object CurrentlyInsertingObject
        {
            get { return currentlyInserting; }
        }

        public T RecentlyRemoved
        {
            get { return recentlyRemoved; }
        }

        public object RecentlyRemovedObject
        {
            get { return recentlyRemoved; }
        }

        /// <summary>
        /// The item is captured before base.RemoveItem because BindingList raises ItemDeleted after
        /// the item is gone, and OnListChanged reports it through RecentlyRemoved.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            recentlyRemoved = this[index];
            base.RemoveItem(index);
        }

        #endregion RecentlyRemoved


        /// <summary>
        /// Keeps the last inserted item after the insert ends, while currentlyInserting holds it
        /// only during base.InsertItem and is default(T) otherwise.
        /// </summary>
        protected T recentlyInserted = default(T);

        protected T currentlyInserting = default(T);

        /// <summary>
        /// When true, OnListChanged stores the ItemAdded call instead of raising it, and
        /// ItemAddCompleted raises it later.
        /// </summary>
        bool postponeItemAddedCall = false;

        public bool PostponeItemAddedCall
        {
            set { postponeItemAddedCall = value; }
        }

        /// <summary>
        /// Each new add overwrites this, so only the most recent postponed ItemAdded call can be
        /// completed.
        /// </summary>
        Action itemAddedCall = null;

        #region Additional List Methods

        /// <summary>
        /// Each item is cast to T in the foreach, so an element of another type throws
        /// InvalidCastException; items are added one by one and each raises its own events.
        /// </summary>
        public virtual void AddRange(IEnumerable items)
        {
            foreach (T item in items)
                this.Add(item);
        }

        #region Move Methods

        /// <summary>
        /// Moving the last item down returns its index unchanged.
        /// </summary>
        public virtual int MoveDown(int index)
        {
            if (index == (this.Count - 1))
                return index;

            return Move(index, 1);
        }

        /// <summary>
        /// Removes the item, then inserts it at index + delta counted after the removal. Example:
        /// [a, b, c] with Move(0, 1) removes a, inserts it at 1 to give [b, a, c], and returns 1.
        /// Handlers see a removal followed by an add, and a target index outside the shortened list
        /// throws from BindingList after the item is already removed.
        /// </summary>
        public virtual int Move(int index, int delta)
        {
            T temp = this[index];
            this.RemoveAt(index);

            var newIndex = index + delta;
            InsertItem(newIndex, temp);

            return newIndex;
        }

        /// <summary>
        /// Index 0 returns 0 unchanged.
        /// </summary>
        public virtual int MoveUp(int index)
        {
            if (index == 0)
                return index;

            return Move(index, -1);
        }

        #endregion

        #region Insert-BinarySearch Methods

        /// <summary>
        /// A null comparison appends the item at the end instead of searching; otherwise it is
        /// wrapped in Commons.Foundation.Comparer&lt;T&gt; for the IComparer overload.
        /// </summary>
        public void Insert(T item, Comparison<T> comparison)
        {
            if (comparison != null)
                Insert(item, new Commons.Foundation.Comparer<T>(comparison));
            else
                this.Add(item);
        }

        /// <summary>
        /// Casts item to T, so another type throws InvalidCastException. The insert keeps the list
        /// ordered only if it was already ordered by comparison.
        /// </summary>
        public void Insert(object item, IComparer comparison)
        {
            T t = (T)item;
            int index = BinarySearch(t, comparison);
            InsertItem(index, t);
        }

        #endregion Insert-BinarySearch Methods

        /// <summary>
        /// Add, Insert, Move and the sorted Insert all reach this override.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            recentlyInserted = item;

            // base.InsertItem raises ListChanged and so the add events, which is the only time
            // currentlyInserting holds the item.
            currentlyInserting = item;
            base.InsertItem(index, item);
            currentlyInserting = default(T);
        }

        /// <summary>
        /// Returns the index of an element comparing equal to value, or else the index where value
        /// keeps the order. Example with [1, 3, 5] and 4: M = 1 gives 3 &lt; 4, so L = 2; M = 2
        /// gives 5 &gt; 4, so H = 1; the loop ends and 2 is returned. An empty list returns 0, and
        /// with duplicates any equal index may come back.
        /// </summary>
        protected int BinarySearch(T value, IComparer comparer)
        {
            int L = 0;
            int H = this.Count - 1;
            while (L <= H)
            {
                // Halving the gap from L cannot overflow the way (L + H) / 2 could.
                int M = L + ((H - L) >> 1);
                int res = comparer.Compare(this[M], value);
                if (res == 0) return M;
                if (res < 0)
                    L = M + 1;
                else
                    H = M - 1;
            }
            return L;
        }

        /// <summary>
        /// Sorts a copy, then writes every position back through SetItem, so each index raises
        /// ItemChanged even if its item did not move. List&lt;T&gt;.Sort is not stable, and a null
        /// comparer means Comparer&lt;T&gt;.Default.
        /// </summary>
        public void Sort(IComparer<T> comparer)
        {
            var list = new List<T>(this.Items);

            list.Sort(comparer);

            for (int i = 0; i < list.Count; i++)
                SetItem(i, list[i]);
        }

        public void Sort(Comparison<T> comparison)
        {
            var list = new List<T>(this.Items);

            list.Sort(comparison);

            for (int i = 0; i < list.Count; i++)
                SetItem(i, list[i]);
        }

        /// <summary>
        /// Uses the default ordering of T; when T has none, List&lt;T&gt;.Sort throws
        /// InvalidOperationException.
        /// </summary>
        public void Sort()
        {
            Sort((IComparer<T>)null);
        }

        public T[] ToArray()
        {
            var result = new T[Count];

            for (int i = 0; i < Count; i++)
                result[i] = this[i];

            return result;
        }

        #region private methods

        private int BinarySearch(T value, Comparison<T> comparison)
        {
            return BinarySearch(value, new Commons.Foundation.Comparer<T>(comparison));
        }
 
        #endregion private methods

        #endregion Additional List Methods

        /// <summary>
        /// Translates each BindingList notification into the typed and object events, then hands it
        /// to base, which raises ListChanged. Additions and changes read the item at e.NewIndex.
        /// Deletions report RecentlyRemoved because the item has already left the list. Other
        /// change types, such as Reset, raise none of these events.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                if (ItemAdded != null)
                {
                    // The closure reads this[e.NewIndex] when it runs, so a postponed call reports
                    // whatever item sits at that index when ItemAddCompleted is called.
                    itemAddedCall = () => ItemAdded(this[e.NewIndex], this);

                    if (!postponeItemAddedCall)
                        itemAddedCall();
                }
                if (ItemInserted != null)
                    ItemInserted(this[e.NewIndex], this, e.NewIndex);

                if (ObjectAdded != null)
                    ObjectAdded(this[e.NewIndex], this);
                if (ObjectInserted != null)
                    ObjectInserted(this[e.NewIndex], this, e.NewIndex);
            }
            else if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                if (ItemRemoved != null)
                    ItemRemoved(RecentlyRemoved, this);
                if (ItemRemovedFrom != null)
                    ItemRemovedFrom(RecentlyRemoved, this, e.NewIndex);

                if (ObjectRemoved != null)
                    ObjectRemoved(RecentlyRemoved, this);
                if (ObjectRemovedFrom != null)
                    ObjectRemovedFrom(RecentlyRemoved, this, e.NewIndex);
            }
            else if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                // PropertyDescriptor is null when a whole item was replaced, as by Sort or
                // SetItem, so handlers then get a null property name.
                var item = this[e.NewIndex];
                if (ItemChanged != null)
                    ItemChanged(item, this, GetRecentlyChangedPropertyName(e));
                if (ItemChangedAtIndex != null)
                    ItemChangedAtIndex(item, this, e.NewIndex, GetRecentlyChangedPropertyName(e));

                if (ObjectChanged != null)
                    ObjectChanged(item, this, GetRecentlyChangedPropertyName(e));
                if (ObjectChangedAtIndex != null)
                    ObjectChangedAtIndex(item, this, e.NewIndex, GetRecentlyChangedPropertyName(e));
            }

            base.OnListChanged(e);
        }

        /// <summary>
        /// Returns quietly when ItemAdded has no handlers. Throws if PostponeItemAddedCall is not
        /// true or no add is pending, and clears the pending call so it runs once.
        /// </summary>
        public void ItemAddCompleted()
        {
            if (ItemAdded == null)
                return;

            if (!postponeItemAddedCall)
                throw new InvalidOperationException("ItemAddCompleted can be called when PostponeItemAddedCall was set to true");

            if (itemAddedCall == null)
                throw new InvalidOperationException("Item should be added before calling ItemAddCompleted");

            itemAddedCall();
            itemAddedCall = null;
        }

        protected virtual string GetRecentlyChangedPropertyName(ListChangedEventArgs e)
        {
            return e.PropertyDescriptor != null ? e.PropertyDescriptor.Name : null;
        }

        #region Operators and Related Methods

        /// <summary>
        /// Each operator returns a new EList built by Union, Except or Intersect in
        /// EListExtensions.
        /// </summary>
        public static EList<T> operator +(EList<T> listA, EList<T> listB)
        {
            return listA.Union(listB);
        }

        public static EList<T> operator +(EList<T> listA, T obj)
        {
            return listA.Union(obj);
        }

        public static EList<T> operator -(EList<T> listA, EList<T> listB)
        {
            return listA.Except(listB);
        }

        public static EList<T> operator -(EList<T> listA, T obj)
        {
            return listA.Except(obj);
        }

        public static EList<T> operator &(EList<T> listA, EList<T> listB)
        {
            return listA.Intersect(listB);
        }

        public static EList<T> operator &(EList<T> listA, T obj)
        {
            return listA.Intersect(obj);
        }

        /// <summary>
        /// Casting to BindingList&lt;T&gt; makes these calls bind to extension methods over the
        /// base type rather than to these same instance methods, which would call themselves
        /// forever.
        /// </summary>
        public T Find(Func<T, bool> predicate)
        {
            return ((BindingList<T>)this).Find(predicate);
        }

        public bool Exists(Func<T, bool> predicate)
        {
            return ((BindingList<T>)this).Exists(predicate);
        }

        public void RemoveAll(Func<T, bool> predicate)
        {
            ((BindingList<T>)this).RemoveAll(predicate);
        }

        /// <summary>
        /// Returns the EList that Where builds, filtered by predicate.
        /// </summary>
        public EList<T> FindAll(Func<T, bool> predicate)
        {
            return this.Where(predicate);
        }

        public EList<TTarget> OfType<TTarget>(bool bidirectional = false)
        {
            return this.OfType<TTarget, T>(bidirectional);
        }

        public EList<TTarget> Cast<TTarget>(bool bidirectional = false)
        {
            return this.Cast<TTarget, T>(bidirectional);
        }

        #endregion

        /// <summary>
        /// Removes items one at a time from a copy, so each removal goes through RemoveItem and
        /// raises ItemDeleted with RecentlyRemoved set, instead of the single Reset from the base
        /// ClearItems. The copy avoids changing the list while enumerating it. With duplicates,
        /// each copied entry removes one occurrence, so every entry goes.
        /// </summary>
        protected override void ClearItems()
        {
            var list = new List<T>(this);

            foreach (var item in list)
                Remove(item);
        }

        #region IUpdatable Members

        bool updating = false;

        /// <summary>
        /// The updating flag stops re-entry, since sources and targets can point back at this list,
        /// as after ToEList, and the calls would otherwise bounce between them forever. Only
        /// Sources and Targets that are EList&lt;T&gt; of the same T are updated, then this list's
        /// own updater.
        /// </summary>
        public virtual void Update()
        {
            if (updating)
                return;

            updating = true;

            this.Sources.OfType<EList<T>>().ForEach(list => list.Update());
            this.Targets.OfType<EList<T>>().ForEach(list => list.Update());

            if (updater != null)
                updater.Update();

            updating = false;
        }

        #endregion

        /// <summary>
        /// Throws unless grouper was set, as GroupBy does for the list it returns.
        /// </summary>
        public void AddEmptyGroup(object key)
        {
            if (grouper == null)
                throw new InvalidOperationException("AddEmptyGroup can be called for GroupBy result");

            grouper.AddEmptyGroup(key);
        }

        /// <summary>
        /// Returns this list so the name can be set inside a query chain.
        /// </summary>
        public EList<T> SetListName(string name)
        {
            ListName = name;
            return this;
        }
    }
}
