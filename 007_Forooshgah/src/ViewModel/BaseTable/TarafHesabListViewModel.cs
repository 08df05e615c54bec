/*
 * List screen of TarafHesabBirooni entities over a ShakhsHaghighiRepository. Separate permissions
 * guard viewing, deleting and creating, and opening a row builds a TarafHesabViewModel for its id.
 */
using System;
using System.Linq.Expressions;
using System.Resources;
using Forooshgah.Helper;
using Forooshgah.Resources;
using Forooshgah.ViewModel.Core;
using Forooshgah.ViewModel.Core.Behaviors;
using Mercury.Framework;

namespace Forooshgah.ViewModel.BaseTable
{
    /// <summary>List of the outside parties, searched by name, family name, code or phone.</summary>
    internal sealed class TarafHesabListViewModel : EntityListViewModel<TarafHesabBirooni>
    {
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.TarafHesab);

        public override bool HasDeletePermission => PermissionHandler.HasPermission(Permissions.DeleteTarafHesab);

        public override bool CanNew => PermissionHandler.HasPermission(Permissions.NewTarafHesab);

        public override string Title => "لیست طرف حساب ها";

        public TarafHesabListViewModel()
            : base(new ShakhsHaghighiRepository())
        {
        }

        protected override SingleEntityViewModel<TarafHesabBirooni> CreateSingleEntityViewModel(int id) => new TarafHesabViewModel(id, "");

        protected override Expression<Func<TarafHesabBirooni, bool>> GetFilterCondition()
        {
            // SearchText is copied to a local, so the expression uses the text as it was when the
            // filter was built. Parties flagged IsMotefaregheh never appear. An empty text keeps
            // all others, and the text 12 also matches Code 112 or any phone number containing 12.
            var text = SearchText;
            return item => !item.IsMotefaregheh && (text == "" || item.Nam.Contains(text) || item.NamKhanevadegi.Contains(text) ||
                                                    item.Code.ToString().Contains(text) || item.Telephone.Contains(text) || item.TelephoneHamrah.Contains(text));
        }

        public override ResourceManager ResourceManager => BaseTableLocalization.ResourceManager;

        /// <summary>
        /// Grid columns are given by property name, and their texts come from
        /// BaseTableLocalization.
        /// </summary>
        public override ColumnData[] Columns => new ColumnData[]
            { nameof(TarafHesab.Code), nameof(TarafHesab.Nam), nameof(TarafHesab.NamKhanevadegi), nameof(TarafHesab.Telephone), nameof(TarafHesab.TelephoneHamrah) };
    }
}
