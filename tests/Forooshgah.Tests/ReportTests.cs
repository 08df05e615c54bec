/*
 * Runs report and tax-portal view models against the DataFixture database. They cover unsold
 * goods, profit and loss, the tax portal's listing, sending and JSON, party documents and cashier
 * commission. Tests create documents with the fixture's Buy and Sell, confirm sales inside
 * UnitOfWork.Run, then drive each view model through Loading or a search command and read its
 * result lists. Some tests change static App.ShobehJari or rewrite every stored VahedSenfi row, so
 * these settings carry over between tests, and those tests set the values they depend on before
 * acting.
 */
using System.Linq;
using System.Threading;
using Forooshgah.ViewModel.Report;
using Mercury.Framework;
using Newtonsoft.Json.Linq;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    public class ReportTests : IClassFixture<DataFixture>
    {
        public ReportTests()
        {
            App.LicenseState = "{\"level\":\"3\",\"type\":\"1\"}";
            App.AppType = "1";
        }

        /// <summary>
        /// The report may still be busy after construction or a search. This polls IsBusy every 50
        /// ms, at most 200 times (about ten seconds), and returns whether or not the work has
        /// finished.
        /// </summary>
        static void Wait(ForooshNarafteHaReportViewModel vm)
        {
            for (var i = 0; vm.IsBusy && i < 200; i++) Thread.Sleep(50);
        }

        [Fact]
        public void UnsoldGoodsListsGoodsBoughtIntoTheWarehouseWhoseOnlySaleWasCancelled()
        {
            var anbar = Stored(new Anbar { Onvan = "narafteh" });
            var taraf = Stored(new ShakhsHaghighi { Nam = "narafteh" });
            var forooshRafteh = NewKala("narafteh-sold", 100);
            var ebtalShodeh = NewKala("narafteh-cancelled", 100);
            // Both goods are bought into the warehouse, 5 at 50 each. One sale is confirmed; the
            // other is confirmed and then cancelled with Ebtal, so only the cancelled sale's goods
            // count as unsold.
            Buy(anbar, taraf, forooshRafteh, 5, 50);
            Buy(anbar, taraf, ebtalShodeh, 5, 50);
            var sold = Sell(anbar, taraf, false, (forooshRafteh, 1));
            UnitOfWork.Run(() => sold.Confirm());
            var cancelled = Sell(anbar, taraf, false, (ebtalShodeh, 1));
            UnitOfWork.Run(() => cancelled.Confirm());
            cancelled.Ebtal();

            var vm = new ForooshNarafteHaReportViewModel();
            // Lets the constructor's own load finish before a warehouse is chosen and a search
            // started.
            Wait(vm);
            vm.SelectedAnbar = anbar;
            vm.SearchCommand.Execute(null);
            Wait(vm);

            var ids = vm.ResultList.Select(k => k.ID).ToList();
            Assert.Contains(ebtalShodeh.ID, ids);
            Assert.DoesNotContain(forooshRafteh.ID, ids);
        }

        [Fact]
        public void ProfitLossScreenOpensForItsMenuEntryOnItsFigures()
        {
            var vm = new SoodZyanJameForooshgahViewModel();
            Assert.True(vm.HasPermission);
            Assert.NotNull(vm.SoodZyanDataReport);
        }

        [Fact]
        public void TaxPortalListsAConfirmedSaleAsNotSentAndSendingItStopsAtGoodsWithoutATaxCode()
        {
            // The store's row 1 and any branch a test stored: read unordered, the first row may be either.
            foreach (var vahedSenfi in ForooshgahContext.VahedSenfi.ToList())
            {
                // The token is set on every row so the check passes whichever row is read first.
                vahedSenfi.TaxTissToken = "tiss";
                vahedSenfi.Save();
            }
            var factor = Sell(Stored(new Anbar { Onvan = "moadian" }), Stored(new ShakhsHaghighi { Nam = "moadian" }), false, (NewKala("moadian-k", 100), 1));
            UnitOfWork.Run(() => factor.Confirm());

            var vm = new SamanehMoadianViewModel();
            vm.Loading();
            // Assert.Single requires the confirmed sale to appear exactly once among the unsent
            // documents, and its row is then selected for sending.
            vm.SelectedSanadList.Add(Assert.Single(vm.NotSentSanadList, s => s.SanadID == factor.ID));
            vm.SendSelectedFactorsCommand.Execute(null);

            Reload();
            // The goods made by NewKala carry no tax identifier, so the send stores this error
            // text on the invoice itself.
            Assert.Equal("کالاها فاقد شناسه مالیاتی هستند!", ForooshgahContext.FactorForoosh.Single(f => f.ID == factor.ID).TaxErrorMessage);
        }

        [Fact]
        public void TaxPortalSendOfAStoreWithoutBranchesStopsAtItsMissingEconomicCode()
        {
            // These goods do have a tax identifier, so the stop comes from the economic code
            // cleared on every VahedSenfi row with no branch set.
            App.ShobehJari = 0;
            foreach (var vahedSenfi in ForooshgahContext.VahedSenfi.ToList())
            {
                vahedSenfi.TaxTissToken = "tiss";
                vahedSenfi.CodeEghtesadiJadid = null;
                vahedSenfi.Save();
            }
            var kala = Stored(new Kala { Onvan = "moadian-code", GheymatForoosh = 100, ShenasehMaliati = "2720000000001" });
            var factor = Sell(Stored(new Anbar { Onvan = "moadian-code" }), Stored(new ShakhsHaghighi { Nam = "moadian-code" }), false, (kala, 1));
            UnitOfWork.Run(() => factor.Confirm());

            var vm = new SamanehMoadianViewModel();
            vm.Loading();
            vm.SelectedSanadList.Add(Assert.Single(vm.NotSentSanadList, s => s.SanadID == factor.ID));
            vm.SendSelectedFactorsCommand.Execute(null);

            // The test takes a ProgressMaxValue of 0 as the sign that sending went no further.
            Assert.Equal(0, vm.ProgressMaxValue);
        }

        [Fact]
        public void TaxPortalInvoiceKeepsAGoodsNameWithQuotesAndABackslashInItsField()
        {
            // The quotes and the backslash have to be escaped in the JSON for it to parse and give
            // the name back unchanged.
            var kala = Stored(new Kala { Onvan = "chay \"dobel\" 1\\2", GheymatForoosh = 100, ShenasehMaliati = "2720000000002" });
            var factor = Sell(Stored(new Anbar { Onvan = "moadian-json" }), Stored(new ShakhsHaghighi { Nam = "moadian-json" }), false, (kala, 1));
            UnitOfWork.Run(() => factor.Confirm());

            // Both JSON builders, the service's and the view model's, are checked in the same way
            // through body[0].sstt.
            foreach (var json in new[] { new Service.FactorService(factor.ID).ProvideJsonData(1, null), new SamanehMoadianViewModel().ProvideJsonData(factor, 1, null) })
                Assert.Equal(kala.Onvan, (string)JObject.Parse(json)["body"][0]["sstt"]);
        }

        [Fact]
        public void PartyDocumentsOfAUserWithoutAFixedBranchListTheConfirmedSaleWhenNoBranchIsPicked()
        {
            // −1 stands for a user without a fixed branch. It is put back to 0 once the search has
            // run, because ShobehJari is shared with the other tests.
            App.ShobehJari = -1;
            var taraf = Stored(new ShakhsHaghighi { Nam = "asnad-taraf" });
            var factor = Sell(Stored(new Anbar { Onvan = "asnad-taraf" }), taraf, false, (NewKala("asnad-taraf-k", 300), 1));
            UnitOfWork.Run(() => factor.Confirm());

            var vm = new AsnadTarafHesabViewModel { SelectedTarafMoghabel = taraf };
            vm.SearchCommand.Execute(null);
            App.ShobehJari = 0;

            Assert.Equal(factor.ID, vm.SanadHa.Single().SanadID);
        }

        [Fact]
        public void CommissionReportOfAStoreWithoutBranchesCountsASaleUnderItsCashier()
        {
            App.ShobehJari = 0;
            var vm = new PoorsantReportViewModel();
            // Reruns the search and sums JameKoleForoosh over all rows. Comparing before and after
            // leaves out sales already in the database, so this sale adds 2 × 300 = 600.
            int Jam() { vm.SearchCommand.Execute(null); return vm.LsPoorsant.Sum(p => p.JameKoleForoosh); }
            var ghabl = Jam();
            var factor = Sell(Stored(new Anbar { Onvan = "poorsant" }), Stored(new ShakhsHaghighi { Nam = "poorsant" }), false, (NewKala("poorsant-k", 300), 2));
            UnitOfWork.Run(() => factor.Confirm());

            Assert.Equal(600, Jam() - ghabl);
        }
    }
}
