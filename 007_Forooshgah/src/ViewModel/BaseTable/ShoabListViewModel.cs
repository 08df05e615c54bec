/*
 * Lists VahedSenfi records, filtered by name. New and delete actions are allowed only when
 * ConfigHelper.GetShobeh is true and the logged-in TarafHesab is IsSarparast. Opening a row or a
 * new item goes through CreateSingleEntityViewModel, which picks either ShobehViewModel or the
 * placeholder EmptyShobehViewModel.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Resources;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Core;
using Forooshgah.ViewModel.Core.Behaviors;
using Mercury.Framework;

namespace Forooshgah.ViewModel.BaseTable
{
    internal sealed class ShoabListViewModel : EntityListViewModel<VahedSenfi>
    {
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.ShoabList);

        public override string Title => "لیست شعب";

        public override bool CanDelete
        {
            get
            {
                // Deletion is blocked when nothing is selected, for any ID of 1 or below (so the
                // record with ID 1 can never be removed), when the flag is off, or for a user who
                // is not IsSarparast.
                if (CurrentItem == null || CurrentItem.ID <= 1 || !ConfigHelper.GetShobeh() ||
                    !((TarafHesab)ForooshgahContext.LoggedInSandooghdar).IsSarparast)
                    return false;
                return true;
            }
        }

        public override bool CanNew
        {
            get
            {
                if (!ConfigHelper.GetShobeh() ||
                    !((TarafHesab)ForooshgahContext.LoggedInSandooghdar).IsSarparast)
                    return false;
                return true;
            }
        }

        public override bool HasDeletePermission => true;

        public ShoabListViewModel()
            : base(new VahedSenfiRepository())
        {
            HelpIndexing.Index = HelpIndedx.Anbar;
        }

        protected override SingleEntityViewModel<VahedSenfi> CreateSingleEntityViewModel(int id)
        {
            // Existing rows always open in ShobehViewModel. A new item (id 0) opens there only
            // when CanNew is true; for example, id 0 with GetShobeh false yields
            // EmptyShobehViewModel.
            if (CanNew || id != 0) return new ShobehViewModel(id);
            return new EmptyShobehViewModel();
        }

        protected override Expression<Func<VahedSenfi, bool>> GetFilterCondition()
        {
            // Rows whose Nam is null are excluded outright, so Contains is never applied to a null
            // name.
            return item => item.Nam != null && item.Nam.Contains(SearchText);
        }

        public override ResourceManager ResourceManager
        {
            get { return VahedSenfiLocalization.ResourceManager; }
        }

        public override ColumnData[] Columns
        {
            get
            {
                return new ColumnData[]
                        { nameof(VahedSenfi.Nam), nameof(VahedSenfi.CodeEghtesadiJadid), nameof(VahedSenfi.PishShomarehTelephone), nameof(VahedSenfi.Telephone)};
            }
        }
    }
}
