/*
 * Checks how PublicFunctions picks warehouses from stored user settings, and how a report view
 * model sets its dates and checks permission. Both tests change state that other tests read, the
 * user's settings and the logged-in cashier. They put that state back in finally blocks.
 */
using System;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Report;
using Mercury.Framework;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    public class HelpersTests : IClassFixture<DataFixture>
    {
        /// <summary>
        /// Writes the settings for the logged-in user in a separate session and flushes them. It
        /// then reloads, so the next lookups read the new settings from the database.
        /// </summary>
        static void StoreUserSettings(params Parameters[] settings)
        {
            using (var sh = new SessionHandler())
            {
                foreach (var s in settings) sh.Session.SaveUserSettings(s, ForooshgahContext.User);
                sh.Session.Flush();
            }
            Reload();
        }

        [Fact]
        public void WarehousesFollowTheUsersStoredAllowedAndDefaultWarehouse()
        {
            var a = Stored(new Anbar { Onvan = "H1" });
            var b = Stored(new Anbar { Onvan = "H2" });
            var c = Stored(new Anbar { Onvan = "H3" });
            try
            {
                StoreUserSettings(new AllowedAnbarsSetting { AllowedAnbars = $"{a.ID},{c.ID}" }, new AnbarSetting { DefaultAnbarId = c.ID });
                Assert.Equal(new[] { a.ID, c.ID }, PublicFunctions.GetAllowedAnbars().Select(x => x.ID).OrderBy(x => x));
                Assert.Equal(c.ID, PublicFunctions.GetDefaultAnbar().ID);

                // A default that is not allowed gives way to the first allowed warehouse.
                StoreUserSettings(new AnbarSetting { DefaultAnbarId = b.ID });
                Assert.Equal(a.ID, PublicFunctions.GetDefaultAnbar().ID);
            }
            finally
            {
                // Writing back an empty allowed list and a zero default makes every warehouse
                // allowed again, b included, as the last assertion confirms.
                StoreUserSettings(new AllowedAnbarsSetting { AllowedAnbars = "" }, new AnbarSetting { DefaultAnbarId = 0 });
            }
            Assert.Contains(b.ID, PublicFunctions.GetAllowedAnbars().Select(x => x.ID));
        }

        [Fact]
        public void ReportOpensOnTheFinancialYearAndIsAllowedOnlyToARoleHoldingItsPermission()
        {
            var permission = Stored(new Permission { Name = "SoodFactor" });
            var withRole = Stored(new SMERole { Name = "with", Permissions = { permission } });
            var withoutRole = Stored(new SMERole { Name = "without" });
            var saved = ForooshgahContext.LoggedInSandooghdar;
            try
            {
                var report = new SoodFactorReportViewModel();
                // The report opens on the range from the current financial year's first day to
                // today.
                Assert.Equal(ForooshgahContext.DorehMaliJari.TarikhShoro, report.FromDate);
                Assert.Equal(DateTime.Today, report.ToDate.Date);

                // HasPermission is read after each swap of the cashier, so it follows the current
                // cashier's role. The role holding the SoodFactor permission passes, and the role
                // without it fails.
                ForooshgahContext.LoggedInSandooghdar = new Karmand { User = new User { Role = withRole } };
                Assert.True(report.HasPermission);
                ForooshgahContext.LoggedInSandooghdar = new Karmand { User = new User { Role = withoutRole } };
                Assert.False(report.HasPermission);
            }
            finally
            {
                ForooshgahContext.LoggedInSandooghdar = saved;
            }
        }
    }
}
