/*
 * Saves a branch through ShobehViewModel, then checks ShoabListViewModel against it: after Loading
 * the list holds the branch, SearchText narrows its Items, and Edit announces a ShobehViewModel
 * for that same branch.
 */
using Forooshgah.ViewModel;
using Forooshgah.ViewModel.BaseTable;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Forooshgah.Tests
{
    /// <summary>The base tables' list and single-entity screens, on the test database.</summary>
    public class BaseTableTests : IClassFixture<DataFixture>
    {
        /// <summary>The state a passed licence check leaves.</summary>
        public BaseTableTests()
        {
            App.LicenseState = "{\"level\":\"3\",\"type\":\"1\"}";
            App.AppType = "1";
        }

        [Fact]
        public void BranchSavedOnItsScreenIsListedFoundBySearchAndOpenedForEdit()
        {
            var shobeh = new ShobehViewModel(0);
            shobeh.CurrentItem.Nam = "shobeh-tajrish";
            Assert.True(shobeh.Save());

            var list = new ShoabListViewModel();
            list.Loading();
            Assert.Contains(list.Items, v => v.ID == shobeh.CurrentItem.ID);
            list.SearchText = "vanak";
            Assert.Empty(list.Items);
            list.SearchText = "tajrish";
            list.CurrentItem = Assert.Single(list.Items);

            // Edit reports its target only through a NavigationMessage, so the test listens on
            // Messenger.Default for it. It unregisters right after, leaving no handler behind for
            // later tests.
            NavigationMessage sent = null;
            Messenger.Default.Register<NavigationMessage>(this, m => sent = m);
            list.Edit();
            Messenger.Default.Unregister(this);
            Assert.Equal(shobeh.CurrentItem.ID, Assert.IsType<ShobehViewModel>(sent.ViewModel).CurrentItem.ID);
        }
    }
}
