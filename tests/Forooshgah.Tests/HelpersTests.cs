using System;
using System.Linq;
using Forooshgah.Converter;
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
        public void ConfigHelperAndCashRegisterSerialReadWhatTheConfigStores()
        {
            // App.config holds these settings.
            Assert.True(ConfigHelper.GetChandAnbareh());
            Assert.False(ConfigHelper.GetShobeh());
            Assert.False(ConfigHelper.GetDarayi());
            Assert.Equal(ConfigHelper.AppType.Car, ConfigHelper.GetAppType());
            Assert.Equal("S-12", PublicFunctions.GetSerialSandoogh());
        }

        [Theory]
        [InlineData("Data Source=.;Initial Catalog=Forooshgah;Integrated Security=True", true)]
        [InlineData("Host=192.0.2.7;Database=forooshgah", false)]
        public void BackupIsOfferedOnlyWhenTheDatabaseServerIsThisMachine(string connectionString, bool onThisMachine)
        {
            var saved = SessionHandler.ConnectionString;
            try
            {
                SessionHandler.ConnectionString = connectionString;
                Assert.Equal(onThisMachine, DatabaseHelper.IsServerConnection());
            }
            finally
            {
                SessionHandler.ConnectionString = saved;
            }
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
                Assert.Equal(ForooshgahContext.DorehMaliJari.TarikhShoro, report.FromDate);
                Assert.Equal(DateTime.Today, report.ToDate.Date);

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

        [Theory]
        [InlineData("Simple", false)]
        [InlineData("Medium", true)]
        public void CreditSalesAreOpenOnlyToLicenceLevelsTwoAndThree(string level, bool open)
        {
            var saved = App.LicenseState;
            try
            {
                App.LicenseState = "{\"level\":\"" + level + "\"}";
                Assert.Equal(open, (bool)LockVisibleConverter.CurrentLockVisibility("2|3"));
            }
            finally
            {
                App.LicenseState = saved;
            }
        }

        [Fact]
        public void AmountsAndTheirUnitShowInTomansWhenRialToTomanIsOn()
        {
            var saved = App.RialToToman;
            try
            {
                App.RialToToman = true;
                Assert.Equal(1250.0, new UnitPriceConverter().Convert("12500", null, true, null));
                Assert.Equal("(جمع کل (تومان", new UnitConverter().Convert(null, null, "(جمع کل (ریال", null));
                App.RialToToman = false;
                Assert.Equal(12500.0, new UnitPriceConverter().Convert(12500m, null, true, null));
            }
            finally
            {
                App.RialToToman = saved;
            }
        }
    }
}
