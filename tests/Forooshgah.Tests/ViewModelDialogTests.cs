/*
 * Exercises the view models for goods search, user settings, printing, cheque collection and the
 * goods kardex against the fixture's test database, using the fixture's static helpers to store
 * entities and to buy and sell. Each test builds a view model directly and drives it through
 * property setters, commands or methods. It then checks the view model's output, or reloads and
 * reads the data back from ForooshgahContext, or opens the exported workbook with EPPlus.
 */
using System;
using System.IO;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Forooshgah.ViewModel;
using Forooshgah.ViewModel.DaryaftPardakht.ChekManagement;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.ViewModel.Report;
using Forooshgah.ViewModel.Setting;
using Mercury.Framework;
using OfficeOpenXml;
using Stimulsoft.Report;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    /// <summary>Goods search, settings, the print and cheque dialogs and the goods kardex, on the test database.</summary>
    public class ViewModelDialogTests : IClassFixture<DataFixture>
    {
        /// <summary>The state a passed licence check leaves.</summary>
        public ViewModelDialogTests()
        {
            // Set in the constructor because xUnit creates a new class instance for each test
            // method, so every test starts with this licence state and app type.
            App.LicenseState = "{\"level\":\"3\",\"type\":\"1\"}";
            App.AppType = "1";
        }

        [Fact]
        public void GoodsSearchHandsOnTheGoodOfAnExactBarcodeAndListsSeveralTitleMatches()
        {
            var chay = Stored(new Kala { Onvan = "chay-s1", Barcode = "62600001" });
            Stored(new Kala { Onvan = "chay-s2" });
            // Unlike the stocked-goods search below, this one has warehouse 0, no filter, and its
            // last flag false, so both stored goods are candidates.
            var vm = new KalaSearchViewModel(ActiveViewModel.Factor, 0, null, false);
            Kala selected = null;
            vm.KalaSelected += k => selected = k;

            // Setting SearchText runs the search at once. An exact barcode raises KalaSelected
            // with that good and clears the text for the next scan.
            vm.SearchText = "62600001";
            Assert.Equal(chay.ID, selected.ID);
            Assert.Equal("", vm.SearchText);

            selected = null;
            // A title prefix that matches two goods raises no event and fills KalaList with both,
            // in title order.
            vm.SearchText = "chay-s";
            Assert.Null(selected);
            Assert.Equal(new[] { "chay-s1", "chay-s2" }, vm.KalaList.Select(k => k.Onvan));
        }

        [Fact]
        public void GoodsSearchOfStockedGoodsLeavesOutGoodsWithoutStockInTheWarehouseButNotServices()
        {
            var anbar = Stored(new Anbar { Onvan = "search" });
            var mojood = NewKala("mojood-a", 10);
            NewKala("mojood-b", 10);
            var khedmat = Stored(new Kala { Onvan = "mojood-c", Khedmat = true });
            // Only mojood-a gets stock in this warehouse, 3 units at 5 each; mojood-b stays at
            // zero.
            Buy(anbar, Stored(new ShakhsHoghooghi { Nam = "search" }), mojood, 3, 5);
            var vm = new KalaSearchViewModel(ActiveViewModel.SanadAnbar, anbar.ID, k => k.GhabelForoosh, true);

            vm.SearchText = "mojood-";
            // mojood-b is left out for lack of stock, while the service mojood-c is kept even
            // though it has none.
            Assert.Equal(new[] { mojood.ID, khedmat.ID }, vm.KalaList.Select(k => k.ID));
        }

        [Fact]
        public void SettingsAreSavedAndReadBackTheUsersOwnOnlyForThatUser()
        {
            // As the menu entry opens the screen.
            var vm = new SettingViewModel();
            vm.LoadKartKhanList();
            vm.GeneralSettings.DefaultMenu = "FactorList";
            vm.PrintSettings.ReportPrinter = "HP-1";
            vm.PrintSettings.TedadPrintReport = 2;
            // A single Save stores both the general settings and the print settings.
            Assert.True(vm.Save());

            Reload();
            // A new view model after Reload reads the values from the database, not from the one
            // still in memory.
            var read = new SettingViewModel();
            Assert.Equal("FactorList", read.GeneralSettings.DefaultMenu);
            Assert.Equal("HP-1", read.PrintSettings.ReportPrinter);
            Assert.Equal(2, read.PrintSettings.TedadPrintReport);
            // For another user, DefaultMenu still reads back but ReportPrinter is null, so general
            // settings are shared and print settings belong to one user.
            var other = Stored(new User { UserName = "other" });
            using (var sh = new SessionHandler())
            {
                Assert.Equal("FactorList", sh.Session.GetUserSettings<GeneralSettings>(other).DefaultMenu);
                Assert.Null(sh.Session.GetUserSettings<PrintSettings>(other).ReportPrinter);
            }
        }

        [Fact]
        public void AtLoginAUserWithoutCardReadersGetsOneDefaultReaderOnce()
        {
            // The two passes stand for two logins. The first finds no reader and saves the
            // default; the second loads that one and saves nothing.
            for (var login = 0; login < 2; login++)
            {
                var vm = new SettingViewModel();
                if (vm.LoadKartKhanList() == 0)
                    vm.SaveKartKhanList();
            }
            var userId = ForooshgahContext.User.ID;
            // Single fails if the second pass added another row.
            Assert.True(ForooshgahContext.KartKhan.Where(k => k.UserID == userId).ToList().Single().PishFarz);
        }

        [Fact]
        public void ReportGoesToTheChosenPrinterWithItsCopiesAndTheInvoicesSecondCopyToTheSecondPrinter()
        {
            var report = new StiReport();
            // A real report template is loaded so PrintCommand has something to render; report2
            // stays empty.
            report.Load(PublicFunctions.GetReportTemp("Forooshgah.Reports.FactorForoosh.mrt"));
            var report2 = new StiReport();
            // As the assertions pin them, the first report goes to printer P1 with 2 copies, and
            // because SecondPrinterEnabled is set, report2 goes to P2.
            var vm = new PrintViewModel(7, report, "P1", 2, new PrintSettings { SecondPrinterEnabled = true }, "P2", null, report2);
            var closed = false;
            vm.RequestCloseDialog += (s, e) => closed = true;

            // One command renders both reports, sets each one's printer and copy count, and closes
            // the dialog with OK; report2 goes out once.
            vm.PrintCommand.Execute(null);
            Assert.True(report.IsRendered && report2.IsRendered && closed);
            Assert.Equal(("P1", (short)2), (report.PrinterSettings.PrinterName, report.PrinterSettings.Copies));
            Assert.Equal(("P2", (short)1), (report2.PrinterSettings.PrinterName, report2.PrinterSettings.Copies));
            Assert.Equal(System.Windows.Forms.DialogResult.OK, vm.DialogResult);
        }

        [Fact]
        public void ChequeCollectionClosesWithOkOnlyWhenItsDateAndBankAccountAreGiven()
        {
            // Save with nothing filled in must not give OK. A bank account alone, with the date
            // cleared, still must not.
            var vm = new VosoolViewModel(null);
            vm.SaveCommand.Execute(null);
            Assert.NotEqual(System.Windows.Forms.DialogResult.OK, vm.DialogResult);
            vm.VosoolTransaction.HesabBanki = new HesabBanki { Nam = "melli" };
            vm.VosoolTransaction.Tarikh = null;
            vm.SaveCommand.Execute(null);
            Assert.NotEqual(System.Windows.Forms.DialogResult.OK, vm.DialogResult);
            // Only with both a date and a bank account does Save give OK.
            vm.VosoolTransaction.Tarikh = DateTime.Today;
            vm.SaveCommand.Execute(null);
            Assert.Equal(System.Windows.Forms.DialogResult.OK, vm.DialogResult);
        }

        [Fact]
        public void KardexCountsGoodsInAndOutOverThePeriodAndIsExportedToExcel()
        {
            var anbar = Stored(new Anbar { Onvan = "kardex" });
            var tarafHesab = Stored(new ShakhsHoghooghi { Nam = "kardex" });
            var kala = NewKala("kardex-k", 30);
            // A purchase dated ten days back creates the opening quantity of 4, outside the
            // one-day period below.
            var aval = new FactorKharid { Anbar = anbar, TarafMoghabel = tarafHesab, Tarikh = DateTime.Now.AddDays(-10) };
            aval.AfterCreation();
            aval.Radifha.Add(new RadifSanadKala { Kala = kala, Meghdar = 4, BahayeVahed = 20 });
            UnitOfWork.Run(() => aval.Confirm());
            // Within the period, 6 come in and 3 go out. The row is therefore 4 opening, 6 in, 3
            // out, and 4 + 6 − 3 = 7 left, valued at 7 × 20 = 140.
            Buy(anbar, tarafHesab, kala, 6, 20);
            var foroosh = Sell(anbar, tarafHesab, false, (kala, 3));
            UnitOfWork.Run(() => foroosh.Confirm());

            var grid = new KardexTedadiRialiKalaGridViewModel();
            // Only the title, the period from yesterday to today and the warehouse are set here;
            // RefreshGrid then fills KardexList.
            grid.SearchOnTafsiliKalaAction("kardex-k", DateTime.Today.AddDays(-1), DateTime.Today, anbar, null, -1, -1, true, false, 0);
            grid.RefreshGrid();
            var row = Assert.Single(grid.KardexList);
            Assert.Equal((4m, 6m, 3m, 7m), (row.MeghdarAval, row.MeghdarVared, row.MeghdarSader, row.MeghdarMandeh));
            Assert.Equal(7 * 20m, row.MablaghMandeh);

            // The workbook's second row is the first data row: column 2 holds the title and column
            // 9 the remaining quantity.
            var file = Path.Combine(Path.GetTempPath(), "kardex-kala.xlsx");
            grid.ExportToExcel(file);
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = package.Workbook.Worksheets.First();
                Assert.Equal("kardex-k", sheet.Cells[2, 2].Value);
                Assert.Equal(7m, Convert.ToDecimal(sheet.Cells[2, 9].Value));
            }
        }
    }
}
