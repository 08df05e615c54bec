/*
 * Edits one role and the set of permissions it grants. The constructor loads all permissions,
 * switches some on or off from configuration and keeps only the active ones. It orders them
 * parents first and ticks (UIItem = true) those the role already has. The view filters the full
 * list through PermissionCollectionView and SearchText, and shows the ticked ones in
 * PermittedCollectionView, which AddOrRemovePermissions rebuilds. Save rebuilds the role's
 * RolePermissions from the ticks and adds every ancestor of a ticked permission.
 */
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.ViewModel.Core;
using Commons.Foundation;
using Commons.Reactive;
using Mercury.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Forooshgah.ViewModel.User
{
    sealed class SMERoleViewModel : SingleEntityViewModel<SMERole>
    {
        #region Fields
        /// <summary>
        /// Holds the permissions the role had when loaded; it is only filled for an existing role.
        /// </summary>
        private List<Permission> _pList;
        /// <summary>
        /// The Permission objects here carry the UIItem tick that the view edits and Save reads
        /// back.
        /// </summary>
        private List<Permission> _permissionList;
        private CollectionView _permissionCollectionView;
        private CollectionView _permittedCollectionView;
        private string _searchText;
        #endregion

        #region Properties   
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.NewSMERole);
        /// <summary>
        /// بررسی امکان ویرایش
        /// </summary>
        public override bool CanEdit => true;
        /// <summary>
        /// بررسی امکان ایجاد 
        /// </summary>
        public override bool CanNew => true;
        /// <summary>
        /// بررسی دسترسی حذف توسطه کاربر جاری
        /// </summary>
        public override bool CanDelete => CurrentItem?.ID > 2;
        #endregion

        #region Constructor
        /// <summary>
        /// مقداردهی اولیه ViewModel
        /// </summary>
        public SMERoleViewModel(int id)
            : base(id, new SMERoleRepository())
        {
            // Configuration flags are applied before the Active filter below, since they are what
            // set Active on the matching permissions.
            _permissionList = ForooshgahContext.Permission.ToList();
            RearrangePermissionsByConfigFile();

            _permissionList = _permissionList.Where(p => p.Active == true).ToList();

            _permissionList = OrderList(_permissionList);

            // An ID above zero means an existing role. Each listed permission whose ID appears
            // among the role's permissions is ticked, and the inner loop stops at the first match.
            if (id > 0)
            {
                var r = ForooshgahContext.Role.SingleOrDefault(s => s.ID == id);
                PList = r.RolePermissions.ToList();
                for (int p = 0; p < _permissionList.Count; p++)
                {
                    for (int q = 0; q < PList.Count; q++)
                    {

                        if (this._permissionList[p].ID == this.PList[q].ID)
                        {
                            this._permissionList[p].UIItem = true;
                            break;
                        }

                    }
                }
            }
            // GetDefaultView returns the same view for the same list object, which is the view
            // SearchText's setter refreshes; the filter is attached only to this full-list view.
            this.PermissionCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(this.PermissionList);
            // This view wraps a Where query over the list and is built from the ticks present at
            // this point.
            this.PermittedCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(this.PermissionList.Where(p => p.UIItem != null && (bool)p.UIItem));
            this.PermissionCollectionView.Filter = FilterCollection;
        }

        void RearrangePermissionsByConfigFile()
        {
            // Select performs an assignment for each permission whose Name contains the text, and
            // ToList forces it to run; without ToList the deferred query would never set Active.
            _permissionList.Where(x => x.Name.Contains("Jashnvareh")).Select(p => p.Active = ConfigHelper.GetJashnvareh()).ToList();
            _permissionList.Where(x => x.Name.Contains("ForooshAghsati")).Select(p => p.Active = ConfigHelper.GetTaghsit()).ToList();
            _permissionList.Where(x => x.Name.Contains("DaryaftAmani")).Select(p => p.Active = ConfigHelper.GetDaryaftAmani()).ToList();
            _permissionList.Where(x => x.Name.Contains("GoroohTarafHesab")).Select(p => p.Active = ConfigHelper.GetGoroohBandiTarafHesab()).ToList();
            _permissionList.Where(x => x.Name.Contains("RaasGiriCheckha")).Select(p => p.Active = ConfigHelper.GetRaasGiriCheck()).ToList();
        }

        private bool FilterCollection(object item)
        {
            // Null or empty search text shows every permission; otherwise an item stays when its
            // Description contains the text, compared case-sensitively.
            if (string.IsNullOrEmpty(_searchText))
            {
                return true;
            }
            return ((Permission)item).Description.Contains(_searchText);
        }

        /// <summary>
        /// Builds a parents-first order: each root is followed by each child, and each child by its
        /// own children. Anything deeper or not reached is appended in its original order. Example:
        /// A has child B, B has child C, and C has child D; this gives A, B, C, with D among the
        /// items appended at the end.
        /// </summary>
        List<Permission> OrderList(List<Permission> list)
        {
            List<Permission> orderedList = new List<Permission>();

            // Roots are found by a null Parent reference, while children are matched through
            // ParentID.
            foreach (Permission p in list.Where(p => p.Parent == null))//Find a Main
            {
                orderedList.Add(p);
                foreach (Permission subPermission in GetChildren(list, p)) // find a Childe
                {
                    orderedList.Add(subPermission);
                    orderedList.AddRange(GetChildren(list, subPermission));
                }

            }

            var remaining = list.Where(i => !orderedList.Contains(i)).ToList();
            orderedList.AddRange(remaining);
            return orderedList;
        }

        List<Permission> GetChildren(List<Permission> list, Permission permission)
        {
            return list.Where(p => p.ParentID == permission.ID).ToList();
        }
        #endregion
        #region Properties

        public override string Title
        {
            get
            {
                // An available item with a nonzero ID gets the first title; a missing item or one
                // with ID 0 gets the second.
                if (CurrentItemAvailable && CurrentItem.ID != 0)
                {
                    return "دسترسی";
                }
                return "دسترسی جدید";
            }
        }

        public List<Permission> PList
        {
            get { return _pList; }
            set { Set(ref _pList, value); }
        }
        public List<Permission> PermissionList
        {
            get { return _permissionList; }
            set { Set(ref _permissionList, value); }
        }

        public CollectionView PermissionCollectionView
        {
            get { return this._permissionCollectionView; }
            set { this.Set(ref this._permissionCollectionView, value); }
        }

        public CollectionView PermittedCollectionView
        {
            get { return this._permittedCollectionView; }
            set { this.Set(ref this._permittedCollectionView, value); }
        }

        public string SearchText
        {
            get { return this._searchText; }
            set
            {
                this.Set(ref this._searchText, value);
                // Refreshing the list's default view reruns FilterCollection with the new text.
                CollectionViewSource.GetDefaultView(this.PermissionList).Refresh();
            }
        }
        #endregion
        #region Methods
        #region Protected
        protected override EntityListViewModel<SMERole> CreateListViewModel()
        {
            return new SMERoleListViewModel();
        }
        #endregion

        #region Abstract      
        public override bool Save()
        {
            // The role with ID 1 is refused with an error, and nothing is changed.
            if (CurrentItem.ID == 1)
            {
                PersianRadWindow.Error("مدیرسیستم قابل تغییر نیست");
                return false;
            }

            // For an existing role the stored permissions are emptied and then rebuilt from the
            // ticks; a role with ID 0 keeps its own list.
            if (CurrentItem.ID != 0)
                CurrentItem.RolePermissions.RemoveRange(0, CurrentItem.RolePermissions.Count);
            // Name is copied from Description, which the list screen's non-null Name filter
            // depends on.
            CurrentItem.Name = CurrentItem.Description;
            var selectedList = new EList<Permission>();
            selectedList.AddRange(this.PermissionList.Where(pr => pr.UIItem != null && (bool)pr.UIItem));
            var allParentPermissions = new EList<Permission>();
            // Ancestors of every ticked permission are gathered and added once each, matched by
            // ID, so ticking a child also grants its whole parent chain.
            foreach (var selectedPermission in selectedList)
            {
                allParentPermissions.AddRange(GetParentPermissions(selectedPermission));
            }
            foreach (var selectedParent in allParentPermissions)
            {
                if (!selectedList.Exists(p => p.ID == selectedParent.ID))
                    selectedList.Add(selectedParent);
            }
            // IDs 1 to 5 are stored only when some selected permission has them as ParentID.
            // Example: ticking 3 alone drops it, while ticking a child of 3 keeps both.
            int[] exceptionList = { 1, 2, 3, 4, 5 };
            foreach (var selectedPermission in selectedList)
            {
                if (exceptionList.Contains(selectedPermission.ID))
                    if (!selectedList.Any(x => x.ParentID == selectedPermission.ID))
                        continue;
                // The ID check keeps the same permission from being added twice.
                if (!CurrentItem.RolePermissions.Any(r => r.ID == selectedPermission.ID))
                    CurrentItem.RolePermissions.Add(selectedPermission);
            }

            var result = base.Save();

            return result;
        }
        #endregion
        #endregion
        #region PublicMethods

        public void AddOrRemovePermissions(object obj)
        {
            // Rebuilds the ticked-permission view from the current UIItem values, since the
            // earlier view reflects the ticks present when it was built.
            this.PermittedCollectionView =
                (CollectionView)CollectionViewSource.GetDefaultView(
                    PermissionList.Where(p => p.UIItem != null && (bool)p.UIItem));
        }
        #endregion

        #region Private
        /// <summary>
        /// Walks Parent references upward, nearest first: for C under B under A it returns [B, A];
        /// for a root it returns an empty list.
        /// </summary>
        private List<Permission> GetParentPermissions(Permission permission)
        {
            var returnResult = new List<Permission>();
            if (permission.Parent != null)
            {
                returnResult.Add(permission.Parent);
                returnResult.AddRange(GetParentPermissions(permission.Parent));
            }


            return returnResult;
        }

        #endregion
    }
}
