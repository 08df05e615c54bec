/*
 * Shows the list of KholasehAsnadAnbarGardani records and opens the editing view model for a
 * chosen or new record. The list is read from ForooshgahContext once, in the constructor. The
 * commands build an AnbarGardaniViewModel and send it through the MVVM Light messenger as a
 * NavigationMessage. CurrentTabId records the tab id given to this view model, and each navigation
 * writes that id back to App.CurrentTabId.
 */
using Forooshgah.UIModel;
using Commons.Reactive;
using GalaSoft.MvvmLight.Messaging;
using Forooshgah.Helper;

namespace Forooshgah.ViewModel.Report
{
   public class AnbarGardaniListViewModel : ViewModel
    {
        #region MyRegion        
        /// <summary>
        /// Visible only to users who hold the AnbarGardani permission.
        /// </summary>
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.AnbarGardani); }
        }

        private EList<KholasehAsnadAnbarGardani> _asnadAnbarGardaniList;
       public EList<KholasehAsnadAnbarGardani> AsnadAnbarGardaniList
        {
            get { return _asnadAnbarGardaniList; }
            set { Set(ref _asnadAnbarGardaniList, value); }
        }

        private KholasehAsnadAnbarGardani _selectedAsnadAnbarGardani;
       public KholasehAsnadAnbarGardani SelectedAsnadAnbarGardani
        {
            get { return _selectedAsnadAnbarGardani; }
            set { Set(ref _selectedAsnadAnbarGardani, value); }
        }
        #endregion

        private int pageId = 0;

        #region Constructor
        public AnbarGardaniListViewModel()
        {
            // Loaded only here, so records added or edited later do not show in this view model's
            // list.
            AsnadAnbarGardaniList =  ForooshgahContext.KholasehAsnadAnbarGardani.ToEList();

            ShowDetailsCommand = new FrooshgahRelayCommand(ShowDetailsOfItemInAnbarGardaniListAction);
            NewCommand = new FrooshgahRelayCommand(NewFormOfAnbarGardaniAction);
            AsnadAnbarGardaniMouseDoubleClickCommand = new FrooshgahRelayCommand(AsnadAnbarGardaniMouseDoubleClickAnbarGardaniAction);
        }
        #endregion

        #region commands

        public FrooshgahRelayCommand AsnadAnbarGardaniMouseDoubleClickCommand { get; set; }
        /// <summary>
        /// The double-click ignores its parameter and runs the same action as ShowDetailsCommand.
        /// </summary>
        private void AsnadAnbarGardaniMouseDoubleClickAnbarGardaniAction(object obj)
        {
            ShowDetailsOfItemInAnbarGardaniListAction();
        }

        public FrooshgahRelayCommand ShowDetailsCommand { get; set; }
        private void ShowDetailsOfItemInAnbarGardaniListAction(object obj = null)
        {
            // With no row selected, the command does nothing.
            if (SelectedAsnadAnbarGardani != null)
            {
                // Opens the selected record by its Doreh, inside the current window.
                var vm = new AnbarGardaniViewModel(SelectedAsnadAnbarGardani.Doreh);
                 Messenger.Default.Send(new NavigationMessage { ViewModel = vm, WindowMessageType = WindowMessageType.Inside, WindowTitle = "ویرایش انبارگردانی" });
                // Writes back the tab id recorded by CurrentTabId, which stays 0 if that override
                // was never called.
                App.CurrentTabId = pageId;
            }
        }

        public FrooshgahRelayCommand NewCommand { get; set; }

        public override int CurrentTabId(int id)
        {
            pageId = id;
            return base.CurrentTabId(id);
        }

        private void NewFormOfAnbarGardaniAction(object obj)
        {
            // -1 is passed where ShowDetails passes an existing Doreh, and the view opens as a New
            // window.
            var vm = new AnbarGardaniViewModel(-1);
            Messenger.Default.Send(new NavigationMessage { ViewModel = vm, WindowMessageType = WindowMessageType.New, WindowTitle = "انبارگردانی جدید" });
            App.CurrentTabId = pageId;
        }
        #endregion
    }
}
