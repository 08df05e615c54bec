/*
 * Base of list screens for one entity type. Items are queried from the repository with the
 * subclass's filter expression and replaced as a whole. Single-entity screens open through
 * Navigation on the page recorded by CurrentTabId. Loading, every real change of SearchText and
 * every successful delete reload the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using Forooshgah.ViewModel.Core;
using Forooshgah.ViewModel.Core.Behaviors;

namespace Mercury.Framework
{
    /// <summary>
    /// List screen of T: the rows that match the search, loaded when the screen is shown or the
    /// search text changes. New and Edit open the subclass's single-entity screen (Edit, in a
    /// dialog, chooses the current row); Delete removes the current row.
    /// </summary>
    abstract class EntityListViewModel<T> : EntityViewModel<T>
        where T : EntityObject
    {
        IList<T> _items;
        string _searchText = string.Empty;
        int _pageId;

        protected EntityListViewModel(IRepository<T> repository)
            : base(repository)
        {
        }

        public IList<T> Items
        {
            get => _items;
            private set => Set(ref _items, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Null is stored as empty, and the reload runs only when Set returns true, so
                // assigning the same text does not query again.
                if (Set(ref _searchText, value ?? string.Empty))
                    LoadItems();
            }
        }

        public abstract ColumnData[] Columns { get; }

        public abstract ResourceManager ResourceManager { get; }

        public abstract bool HasDeletePermission { get; }

        protected abstract SingleEntityViewModel<T> CreateSingleEntityViewModel(int id);

        protected abstract Expression<Func<T, bool>> GetFilterCondition();

        /// <summary>
        /// GetFilterCondition returns an expression rather than a delegate, so the repository's
        /// query provider can translate it. ToList runs the query immediately, and Items raises its
        /// change through Set.
        /// </summary>
        protected void LoadItems() => Items = Repository.Query().Where(GetFilterCondition()).ToList();

        public override void Loading()
        {
            base.Loading();
            LoadItems();
        }

        /// <summary>
        /// CanEdit and CanDelete depend on the current row, so bindings are told to read them again
        /// whenever it changes.
        /// </summary>
        protected override void OnCurrentItemChanged()
        {
            RaisePropertyChanged(nameof(CanEdit));
            RaisePropertyChanged(nameof(CanDelete));
        }

        public override int CurrentTabId(int id)
        {
            // Remembered so that New and Edit open their screen on the same page.
            _pageId = id;
            return base.CurrentTabId(id);
        }

        public virtual void New()
        {
            // An id of 0 asks the subclass for a screen on a new entity, matching EntityObject's
            // use of ID 0 for an entity that has not been stored.
            Navigation.NavigateTo(CreateSingleEntityViewModel(0), pageId: _pageId);
        }

        public virtual void Edit()
        {
            if (CurrentItem == null || !CanEdit)
                return;
            if (IsDialog)
            {
                // When the list is shown as a dialog, Edit closes it with OK and leaves the chosen
                // row in CurrentItem.
                CloseDialogWithResult(System.Windows.Forms.DialogResult.OK);
                return;
            }
            Navigation.NavigateTo(CreateSingleEntityViewModel(CurrentItem.ID), pageId: _pageId);
        }

        public virtual void Delete()
        {
            if (!CanDelete || !HasDeletePermission || !Interaction.DeleteConfirm())
                return;
            try
            {
                Repository.Delete(CurrentItem);
                Notification.DeleteSuccessful();
                LoadItems();
            }
            catch (ApplicationException war)
            {
                Notification.Error(war.Message);
            }
        }
    }
}
