
/*
 * Holds one SanadMali selection for a view, with a fixed title and access gated on the AsnadMali
 * permission.
 */
namespace Forooshgah.ViewModel.DaryaftPardakht
{
    public class SanadMaliViewModel : ViewModel
    {
        private int pageId;
        private SanadMali selectedSanad;

        public string Title
        { get { return "سند مالی"; } }

        /// <summary>
        /// The default of null opens the view with no selection, and the value goes through the
        /// setter so change notification fires.
        /// </summary>
        public SanadMaliViewModel(SanadMali sanadMali = null)
        {
            SelectedSanad = sanadMali;
        }

        /// <summary>
        /// Records the tab id before passing it on to the base class.
        /// </summary>
        public override int CurrentTabId(int id)
        {
            pageId = id;
            return base.CurrentTabId(id);
        }

        public SanadMali SelectedSanad
        {
            get { return selectedSanad; }
            set
            {
                Set(ref selectedSanad, value);
            }
        }

        public override bool HasPermission
        {
            get { return Forooshgah.Helper.PermissionHandler.HasPermission(Helper.Permissions.AsnadMali); }
        }
    }
}
