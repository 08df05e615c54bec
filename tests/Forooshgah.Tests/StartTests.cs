/*
 * Drives the application's start-up chain with xUnit against the shared DataFixture: the licence
 * check on a missing or unverifiable licence file, login against a stored user, the first-run save
 * of a financial year, the menu permission check, and navigation over the MvvmLight messenger.
 * Several tests change static state: the ForooshgahContext user and cashier pair, or the messenger
 * registrations. Those tests save that state first and restore it in finally blocks, so later
 * tests in the class start from what they expect.
 */
using System;
using System.IO;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.ViewModel;
using Forooshgah.ViewModel.Setting;
using GalaSoft.MvvmLight.Messaging;
using Mercury.Framework;
using NHibernate.Linq;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    /// <summary>The start chain after the licence check, which tests can't pass: login, first run, menu, navigation.</summary>
    public class StartTests : IClassFixture<DataFixture>
    {
        /// <summary>
        /// The second row is a saved licence whose signature cannot be verified; its lockId of 1234
        /// is what the last assertion reads back.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("{\"lockId\":\"1234\",\"state\":{\"level\":\"Advance\",\"type\":\"1\"},\"sign\":\"AAAA\"}")]
        public void LicenceCheckRefusesWhenNoLicenceIsSavedOrItCannotBeVerified(string license)
        {
            // Deleting first makes the null case a real absence of the file; File.Delete does not
            // throw when the file is not there.
            File.Delete(SoftwareLock.LicenseFile);
            if (license != null)
                File.WriteAllText(SoftwareLock.LicenseFile, license);
            try
            {
                // Cleared first so the next assertion shows that a failed CheckSign left it unset,
                // rather than seeing a value left by an earlier test.
                App.LicenseState = null;
                Assert.False(SoftwareLock.CheckSign());
                Assert.Null(App.LicenseState);
                // Even an unverified file still yields its lockId: "1234" for the second row, and
                // null when no file exists.
                Assert.Equal(license == null ? null : "1234", SoftwareLock.GetSavedLockId());
            }
            finally
            {
                // Removed again so no other test finds a licence file.
                File.Delete(SoftwareLock.LicenseFile);
            }
        }

        [Theory]
        [InlineData("kasra", "p@ss", true)]
        [InlineData("kasra", "P@ss", false)]
        [InlineData("nobody", "p@ss", false)]
        public void LoginAcceptsOnlyAStoredUserWithItsPassword(string userName, string password, bool result)
        {
            // The user and its Karmand are stored only once, so the three theory rows share them
            // instead of storing duplicate user names.
            if (!SessionHandler.CurrentSession.Query<User>().Any(u => u.UserName == "kasra"))
            {
                var user = Stored(new User { UserName = "kasra", Password = "p@ss" });
                Stored(new Karmand { Nam = "kasra", User = user });
            }
            // A successful login replaces the context's user and logged-in Sandooghdar. A refused
            // login must leave the saved pair in place, which the last assertion checks against
            // saved.User.
            var saved = (ForooshgahContext.User, ForooshgahContext.LoggedInSandooghdar);
            try
            {
                var vm = new LoginWindowViewModel { UserName = userName, Password = password };
                Assert.Equal(result, vm.Login());
                Assert.Equal(result, vm.LoginResult);
                // A null Message is the sign of success, so every refused case must set one.
                Assert.Equal(result, vm.Message == null);
                Assert.Equal(result ? "kasra" : saved.User.UserName, ForooshgahContext.LoggedInSandooghdar.User.UserName);
            }
            finally
            {
                (ForooshgahContext.User, ForooshgahContext.LoggedInSandooghdar) = saved;
            }
        }

        [Fact]
        public void FirstRunStoresAnActiveFinancialYearOfThisPersianYear()
        {
            var vm = new StartupWindowViewModel();
            Assert.True(vm.Save());
            Reload();
            // The new year is taken as the highest-ID active one, and its Onvan must be the one
            // the view model proposed.
            var doreh = ForooshgahContext.DorehMaliFaal.OrderBy(d => d.ID).ToList().Last();
            Assert.Equal(vm.Onvan, doreh.Onvan);
            // The stored range must contain today, so the check holds whatever day the test runs.
            Assert.True(doreh.TarikhShoro <= DateTime.Today && DateTime.Today <= doreh.TarikhPayan);
            // The fixture's first run stored the warehouse document types under the ids the screens name.
            Assert.Equal(new[] { "masraf", "zayeat", "sarakanbargardani", "kasrianbargardani", "eftetahiyehanbar" },
                ForooshgahContext.NoeSanadAnbar.Where(n => n.ID <= 5).OrderBy(n => n.ID).Select(n => n.Code).ToList());
            Assert.Equal(0, ForooshgahContext.NoeSanadAnbar.Single(n => n.Code == "havalehenteghal").Zarib);
            Assert.Equal("daryaftamani", ForooshgahContext.NoeSanadAnbar.Single(n => n.ID == 8).Code);
            // The new year is deleted again so it does not stay in the database the fixture shares
            // with other tests.
            UnitOfWork.Run(doreh.Delete);
        }

        /// <summary>
        /// Both rows grant only the group permission ReportsMainManu. SoodFactor stays hidden and
        /// TasviehFactorTarafHesab shows, because a view also needs its own permission when it has
        /// one.
        /// </summary>
        [Theory]
        [InlineData("ReportsMainManu", ViewId.SoodFactor, false)]
        [InlineData("ReportsMainManu", ViewId.TasviehFactorTarafHesab, true)]
        public void MenuEntryNeedsItsGroupsPermissionAndItsOwn(string permissions, ViewId view, bool visible)
        {
            // HasMenuPermission reads ForooshgahContext.User, so a bare User holding only the
            // listed permissions is put in place, and the real pair is restored afterwards.
            var saved = (ForooshgahContext.User, ForooshgahContext.LoggedInSandooghdar);
            var role = new SMERole();
            foreach (var name in permissions.Split(','))
                role.Permissions.Add(new Permission { Name = name });
            (ForooshgahContext.User, ForooshgahContext.LoggedInSandooghdar) = (new User { Role = role }, null);
            try
            {
                Assert.Equal(visible, MainViewModel.HasMenuPermission(Permissions.ReportsMainManu, view));
            }
            finally
            {
                (ForooshgahContext.User, ForooshgahContext.LoggedInSandooghdar) = saved;
            }
        }

        [Fact]
        public void NavigateToSendsTheScreensViewModelUnderItsMenuTitle()
        {
            var main = new MainViewModel();
            // The tabs are WPF's: the main view model's own receiver stays out.
            Messenger.Default.Unregister(main);
            NavigationMessage sent = null;
            // The test registers itself instead, and its lambda keeps the last NavigationMessage
            // sent.
            Messenger.Default.Register<NavigationMessage>(this, m => sent = m);
            try
            {
                // One call must build the screen's view model, send it as a new window under its
                // menu title, and record the view as CurrentViewId.
                main.NavigateTo(ViewId.BackupRestore);
                Assert.IsType<BackupRestoreViewModel>(sent.ViewModel);
                Assert.Equal(WindowMessageType.New, sent.WindowMessageType);
                Assert.Equal("پشتیبان گیری", sent.WindowTitle);
                Assert.Equal(ViewId.BackupRestore, main.CurrentViewId);
            }
            finally
            {
                // Unregistering the test object stops its lambda from catching messages that later
                // tests send.
                Messenger.Default.Unregister(this);
            }
        }
    }
}
