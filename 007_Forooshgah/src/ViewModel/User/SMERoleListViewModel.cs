/*
 * Lists user roles and opens them for editing. Data comes from SMERoleRepository, filtered to
 * roles that have a Name, and is shown with a single Description column. Opening an item builds an
 * SMERoleViewModel for its ID. CanDelete compares the current item's ID with 2, so roles 1 and 2
 * cannot be deleted. With no current item, the lifted comparison on a null ID yields false.
 */
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Resources;
using Forooshgah.ViewModel.Core;
using Forooshgah.ViewModel.Core.Behaviors;
using Mercury.Framework;
using System;
using System.Linq.Expressions;
using System.Resources;

namespace Forooshgah.ViewModel.User
{
    class SMERoleListViewModel : EntityListViewModel<SMERole>
    {
        #region Properties
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.SMERole);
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
        public override bool CanDelete => CurrentItem?.ID>2;
        #endregion

        #region Constructor
        public SMERoleListViewModel()
            : base(new SMERoleRepository())
        {
            // Sets the help index used for the role list screen.
            HelpIndexing.Index = HelpIndedx.ListSMERole;
        }
        #endregion
       

        #region PublicMethods  
        public override void Loading()
        {
            base.Loading();
            RemoveRoleFromList();
        }

        public override void Delete()
        {
            base.Delete();
            RemoveRoleFromList();
        }
       
        private  void RemoveRoleFromList()
        {
        }
        #endregion

        #region Abstracts
        /// <summary>
        /// عنوان ویوو مدل 
        /// </summary>
        public override string Title => "نقش کاربر";
        /// <summary>
        /// ایجاد شی جدید از View Model لیست
        /// </summary>
        /// <param name="id">شماره یکتای  شی</param>
        /// <returns>View Model ساخته شده</returns>
        protected override SingleEntityViewModel<SMERole> CreateSingleEntityViewModel(int id)
        {
            // The editor gets the role ID; SMERoleViewModel treats an ID above zero as an existing
            // role and ticks the permissions it already has.
            return new SMERoleViewModel(id);
        }

        /// <summary>
        /// شرط فیلتر نمودن لیست 
        /// </summary>
        /// <returns> شرط فیلتر </returns>
        protected override Expression<Func<SMERole, bool>> GetFilterCondition()
        {
            // Roles with a null Name are left out; SMERoleViewModel.Save copies Description into
            // Name, so roles saved there get a Name from their Description.
            return item => item.Name != null;
        }
        #endregion

        public override ResourceManager ResourceManager => SMERoleLocalization.ResourceManager;

        public override ColumnData[] Columns => new[]
        {
            new ColumnData("Description"),
        };

        /// <summary>
        /// True for every user; which roles may actually be removed is narrowed by CanDelete's ID
        /// check.
        /// </summary>
        public override bool HasDeletePermission => true;
    }
}
