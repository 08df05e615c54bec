using Forooshgah.Helper;
using Forooshgah.ViewModel.Core;
using Mercury.Framework;

namespace Forooshgah.ViewModel.BaseTable
{
    /// <summary>
    /// Edit form of one outside party. A new party opened from a caller-ID call starts with the
    /// caller's number.
    /// </summary>
    internal sealed class TarafHesabViewModel : SingleEntityViewModel<TarafHesabBirooni>
    {
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.NewTarafHesab);

        public TarafHesabViewModel(int id, string callerID)
            : base(id, new ShakhsHaghighiRepository())
        {
            if (id == 0 && !string.IsNullOrEmpty(callerID))
            {
                CurrentItem.TelephoneHamrah = callerID;
                CurrentItem.AcceptChanges();
            }
        }

        public override string Title => CurrentItemAvailable && CurrentItem.ID != 0 ? "طرف حساب" : "طرف حساب جدید";

        protected override EntityListViewModel<TarafHesabBirooni> CreateListViewModel() => new TarafHesabListViewModel();
    }
}
