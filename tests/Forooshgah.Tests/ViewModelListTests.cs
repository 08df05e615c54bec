/*
 * Checks the invoice list filters, the party form opened from a phone number, the goods list in
 * dialog and service modes, and sending chosen goods to the scale and to the label printer, all
 * against DataFixture's database. Confirmed prepares sale invoices in a chosen state. The tests
 * then set filter properties and read SanadList or Items at once, relying on each setter to
 * refresh the list. The label test writes a template under the working directory and reads an
 * export file from C:\BarcodeTemplate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Forooshgah.ViewModel.BaseTable;
using Forooshgah.ViewModel.KharidForoosh;
using Mercury.Framework;
using Seagull.BarTender.Print;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    /// <summary>The invoice list, the party form and the goods list, on the test database.</summary>
    public class ViewModelListTests : IClassFixture<DataFixture>
    {
        /// <summary>The state a passed licence check leaves.</summary>
        public ViewModelListTests()
        {
            App.LicenseState = "{\"level\":\"3\",\"type\":\"1\"}";
            App.AppType = "1";
        }

        /// <summary>
        /// Sets the date, then recomputes totals before copying SarJam into MablaghTasvieh, so a
        /// settled invoice pays its current total. A credit sale is confirmed with no settlement
        /// amount set.
        /// </summary>
        internal static FactorForoosh Confirmed(FactorForoosh factor, bool tasvieh, DateTime? tarikh = null)
        {
            factor.Tarikh = tarikh;
            factor.UpdateTotals();
            if (tasvieh) factor.MablaghTasvieh = factor.SarJam;
            UnitOfWork.Run(() => factor.Confirm());
            return factor;
        }

        [Fact]
        public void InvoiceListShowsTodaysSalesInTheChosenStatesAndFollowsTheFilters()
        {
            var anbar = Stored(new Anbar { Onvan = "list" });
            var moshtari = Stored(new ShakhsHaghighi { Nam = "list" });
            var kala = NewKala("list-k", 100);
            // Four sales: settled today, unsettled on credit, settled yesterday, and suspended
            // (saved but never confirmed). A purchase is added that the sales list must leave out.
            var tasviehShodeh = Confirmed(Sell(anbar, moshtari, false, (kala, 1)), true);
            var etebari = Confirmed(Sell(anbar, moshtari, true, (kala, 2)), false);
            var dirooz = Confirmed(Sell(anbar, moshtari, false, (kala, 3)), true, DateTime.Now.AddDays(-1));
            var taligh = Sell(anbar, moshtari, false, (kala, 4));
            UnitOfWork.Run(() => taligh.Save());
            Buy(anbar, moshtari, kala, 5, 50);

            // With the settled and unsettled states chosen, today's settled and credit sales are
            // listed. Yesterday's sale and the suspended one are not.
            var vm = new FactorListViewModel(new List<NoeSanad> { NoeSanad.Forosh },
                new List<FactorListViewModel.FactorState> { FactorListViewModel.FactorState.TasviehShodeh, FactorListViewModel.FactorState.TasviehNaShodeh });
            vm.Loading();
            var ids = vm.SanadList.Select(s => s.SanadID).ToList();
            Assert.Contains(tasviehShodeh.ID, ids);
            Assert.Contains(etebari.ID, ids);
            Assert.DoesNotContain(dirooz.ID, ids);
            Assert.DoesNotContain(taligh.ID, ids);
            Assert.All(vm.SanadList, s => Assert.Equal(NoeSanad.Foroosh, s.NoeSanad));
            // MajmooSarjam equals the sum of SarJam over the rows listed.
            Assert.Equal(vm.SanadList.Sum(s => s.SarJam), vm.MajmooSarjam);

            // Turning settled off and suspended on brings in the suspended sale, keeps the credit
            // sale and drops the settled one.
            vm.TasviehShodehHa = false;
            vm.TalighShodehHa = true;
            ids = vm.SanadList.Select(s => s.SanadID).ToList();
            Assert.Equal(new[] { true, true, false }, new[] { ids.Contains(taligh.ID), ids.Contains(etebari.ID), ids.Contains(tasviehShodeh.ID) });

            vm.TasviehShodehHa = true;
            // Moving FromDate back one day brings yesterday's sale into the list.
            vm.FromDate = DateTime.Today.AddDays(-1);
            Assert.Contains(dirooz.ID, vm.SanadList.Select(s => s.SanadID));
            // Searching by the credit sale's number keeps it, and every listed number contains the
            // searched text.
            vm.SearchCommand.Execute(etebari.ShomarehSanad.ToString());
            Assert.Contains(etebari.ID, vm.SanadList.Select(s => s.SanadID));
            Assert.All(vm.SanadList, s => Assert.Contains(etebari.ShomarehSanad.ToString(), s.ShomarehSanad.ToString()));
        }

        [Fact]
        public void PartyOpenedFromACallIsRefusedWithoutANameThenSavedWithTheCallersNumberAndFoundInTheList()
        {
            // Opened with ID 0 and the caller's number. Saving without a name is refused, and the
            // ID stays 0.
            var vm = new TarafHesabViewModel(0, "09120000001") { IsDialog = true };
            vm.SaveAndClose();
            Assert.Equal(0, vm.CurrentItem.ID);
            vm.CurrentItem.Nam = "Ali";
            vm.CurrentItem.NamKhanevadegi = "Tehrani";
            vm.SaveAndClose();
            Assert.Equal(System.Windows.Forms.DialogResult.OK, vm.DialogResult);

            Reload();
            var list = new TarafHesabListViewModel();
            list.Loading();
            // The first ten digits are enough to find the party, and the caller's number is stored
            // in TelephoneHamrah.
            list.SearchText = "0912000000";
            var stored = Assert.IsType<ShakhsHaghighi>(Assert.Single(list.Items));
            Assert.Equal(("Ali", "Tehrani", "09120000001"), (stored.Nam, stored.NamKhanevadegi, stored.TelephoneHamrah));
        }

        [Fact]
        public void GoodsListShowsGoodsOrServicesAsADialogClosesWithTheChosenGoodAndItsFormStoresANewGood()
        {
            var kala = NewKala("glist-k", 5);
            var khedmat = Stored(new Kala { Onvan = "glist-s", Khedmat = true });
            // With false, the list shows goods only: the prefix matches both records, but only the
            // good appears. In dialog mode, Select closes with OK.
            var vm = new KalaListViewModel(false, 0) { IsDialog = true };
            vm.Loading();
            vm.SearchText = "glist-";
            var row = Assert.Single(vm.Items);
            Assert.Equal(kala.ID, row.ID);
            vm.Select(row);
            Assert.Equal(System.Windows.Forms.DialogResult.OK, vm.DialogResult);
            var services = new KalaListViewModel(true, 0);
            services.Loading();
            services.SearchText = "glist-";
            Assert.Equal(khedmat.ID, Assert.Single(services.Items).ID);

            // A form opened with 0 and true stores the new record with Khedmat set, and
            // CurrentItem receives the stored ID.
            var form = new KalaViewModel(0, true);
            form.CurrentItem.Onvan = "glist-n";
            form.CurrentItem.GheymatForoosh = 7;
            Assert.True(form.Save());
            Reload();
            var stored = ForooshgahContext.Kala.Single(k => k.Onvan == "glist-n");
            Assert.Equal((true, 7m, stored.ID), (stored.Khedmat, stored.GheymatForoosh, form.CurrentItem.ID));
        }

        [Fact]
        public void GoodsChosenInTheListAreSentToTheScaleWithTheirPriceAndMemorySlot()
        {
            var scale = RadinScale();
            Stored(new Kala { Onvan = "tarazo-k", Code = 9201, GheymatForoosh = 1200, ShomarehHafezehTarazo = 12 });
            var vm = new KalaListViewModel(false, 0);
            vm.Loading();
            vm.SearchText = "tarazo-k";
            // Passing the shown Items as the command parameter sends them. Code 9201 becomes the
            // PLU Id, and the name, price and memory slot are copied.
            vm.SendToScaleCommand.Execute(vm.Items);
            var plu = scale.Plus.Single(p => p.Id == 9201);
            Assert.Equal(("tarazo-k", 1200, 12), (plu.Name, plu.UnitPrice, plu.Memory));
        }

        [Fact]
        public void LabelsOfGoodsChosenInTheListArePrintedInTheChosenFormatOnThePrinterWithTheirCopies()
        {
            // An empty gheymat.btw in LabelPrinterTemplates is the only format the dialog then
            // offers.
            Directory.CreateDirectory("LabelPrinterTemplates");
            File.WriteAllText(Path.Combine("LabelPrinterTemplates", "gheymat.btw"), "");
            Stored(new VahedSenfi { Nam = "forooshgah" });
            Stored(new Kala { Onvan = "barcode-k", Barcode = "62612345", GheymatForoosh = 900 });
            Stored(new Kala { Onvan = "barcode-k, 500g", Barcode = "62612346", GheymatForoosh = 1900 });
            var vm = new KalaListViewModel(false, 0);
            vm.Loading();
            vm.SearchText = "barcode-k";

            var dialog = vm.PrintBarcode((IList)vm.Items);
            dialog.SelectedFormat = Assert.Single(dialog.FormatList);
            // BarTender opens the chosen format in the background.
            Assert.True(SpinWait.SpinUntil(() => Documents.Opened.Count > 0, 5000));
            dialog.SelectedPrinter = "label-1";
            dialog.Copies = 3;
            dialog.PrintCommand.Execute(null);
            var format = Documents.Opened.Last();
            // The last format opened was printed once on label-1 with 3 identical copies per
            // label.
            Assert.Equal(("gheymat.btw", 1, "label-1", 3), (Path.GetFileName(format.FileName), format.Printed, format.PrintSetup.PrinterName, format.PrintSetup.IdenticalCopiesOfLabel));
            // Each good is written as comma-separated fields, and the name that contains a comma
            // is enclosed in quotes.
            Assert.Contains(",62612345,barcode-k,900", File.ReadAllText(@"C:\BarcodeTemplate\POSItemInformationForLabelPrint.txt"));
            Assert.Contains(",62612346,\"barcode-k, 500g\",1900", File.ReadAllText(@"C:\BarcodeTemplate\POSItemInformationForLabelPrint.txt"));
        }
    }
}
