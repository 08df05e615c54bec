using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using Forooshgah.ViewModel.Core.Behaviors;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Core
{
    /// <summary>
    /// List screen of T: the rows matching GetFilterCondition (re-read when SearchText changes), and
    /// New/Edit opening the single-entity screen of a row in the same tab.
    /// </summary>
    abstract class EntityListViewModel<T> : EntityViewModel<T>
        where T : EntityObject
    {
        List<T> _items;
        string _searchText = string.Empty;
        int pageId;

        protected EntityListViewModel(IRepository<T> repository)
            : base(repository)
        {
        }

        protected abstract SingleEntityViewModel<T> CreateSingleEntityViewModel(int id);
        protected abstract Expression<Func<T, bool>> GetFilterCondition();
        public abstract ResourceManager ResourceManager { get; }
        public abstract ColumnData[] Columns { get; }
        public virtual bool HasDeletePermission => HasPermission;

        public List<T> Items
        {
            get => _items;
            private set => Set(ref _items, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (Set(ref _searchText, value ?? string.Empty))
                    Loading();
            }
        }

        public override void Loading()
        {
            Items = Repository.Query().Where(GetFilterCondition()).ToList();
        }

        public override int CurrentTabId(int id)
        {
            pageId = id;
            return base.CurrentTabId(id);
        }

        public void New()
        {
            if (CanNew)
                Navigation.NavigateTo(CreateSingleEntityViewModel(0), pageId: pageId);
        }

        public void Edit()
        {
            if (CanEdit && CurrentItemAvailable)
                Navigation.NavigateTo(CreateSingleEntityViewModel(CurrentItem.ID), pageId: pageId);
        }

        public virtual void Delete()
        {
            if (!CanDelete || !HasDeletePermission || !Interaction.DeleteConfirm())
                return;
            try
            {
                Repository.Delete(CurrentItem);
                Notification.DeleteSuccessful();
            }
            catch (ApplicationException war)
            {
                Notification.Error(war.Message);
            }
            Loading();
        }
    }
}
