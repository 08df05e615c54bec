/*
 * Drives the warehouse screens' view models on the shared test database. Each test seeds its own
 * warehouse and goods, usually buys stock in through Buy, and acts through the view model. It then
 * calls Reload, so Mojoodi and the other lookups read what was stored rather than entities already
 * loaded. Names carry a per-test suffix because every test writes into the same database, which is
 * emptied only once per run.
 */
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.ViewModel.KharidForoosh;
using Forooshgah.ViewModel.Report;
using Mercury.Framework;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    /// <summary>Warehouse documents, the stock adjustment and the stocktaking through their screens' view models.</summary>
    public class AnbarTests : IClassFixture<DataFixture>
    {
        public AnbarTests()
        {
            // What a passed licence check leaves.
            App.LicenseState = "{\"level\":\"3\",\"type\":\"1\"}";
            App.AppType = "1";
        }

        /// <summary>
        /// Ten units are bought first. A type with Zarib -1 taking two units leaves 10 - 2 = 8,
        /// while the opening-stock type leaves the 10 untouched.
        /// </summary>
        [Theory]
        [InlineData("zayeat", -1, 8)]
        // After the year's first invoice an opening-stock document can no longer be confirmed.
        [InlineData("EftetahiyehAnbar", 1, 10)]
        public void WarehouseDocumentSavedOnItsScreenMovesTheStock(string code, int zarib, decimal mojoodi)
        {
            var anbar = Stored(new Anbar { Onvan = "anbar-" + code });
            var kala = NewKala("pich-" + code, 100);
            Buy(anbar, Stored(new TarafHesabBirooni { Nam = code }), kala, 10, 80);

            var vm = new SanadAnbarViewModel(0, Stored(new NoeSanadAnbar { Onvan = code, Code = code, Zarib = zarib }));
            vm.Factor.Anbar = anbar;
            // Each setting of the search text adds the one matching good, so two settings bring
            // the document to two units in all.
            vm.KalaSearchViewModel.SearchText = "pich-" + code;
            vm.KalaSearchViewModel.SearchText = "pich-" + code;
            Assert.Equal(2m, vm.TedadAghlam);
            vm.SaveSanadAnbarAction(null);

            Reload();
            Assert.Equal(mojoodi, Mojoodi(anbar, kala));
        }

        [Fact]
        public void SuspendedWarehouseDocumentIsFiledUnderTheCurrentYear()
        {
            NewKala("pich-taligh", 100);
            var noe = Stored(new NoeSanadAnbar { Onvan = "taligh", Code = "taligh", Zarib = -1 });
            var vm = new SanadAnbarViewModel(0, noe);
            vm.Factor.Anbar = Stored(new Anbar { Onvan = "anbar-taligh" });
            vm.KalaSearchViewModel.SearchText = "pich-taligh";
            // Suspending stores the document, which gives vm.Factor the ID that the lookup below
            // searches for.
            vm.TalighSanadAnbarAction(null);

            // The list (WPF types, not loadable here) shows the current financial year's documents.
            using (var asnad = ForooshgahContext.DisposableAsnadAnbar)
                Assert.Equal(PublicFunctions.DorehMaliJari.ID, asnad.Single(a => a.ID == vm.Factor.ID).DorehMaliID);
        }

        [Fact]
        public void StockAdjustmentOnItsScreenSetsTheWarehouseStockToTheNewAmount()
        {
            var anbar = Stored(new Anbar { Onvan = "anbar-t" });
            var kala = NewKala("pich-t", 100);
            Buy(anbar, Stored(new TarafHesabBirooni { Nam = "t" }), kala, 4, 80);
            Buy(Stored(new Anbar { Onvan = "anbar-t2" }), Stored(new TarafHesabBirooni { Nam = "t2" }), kala, 7, 80);

            var vm = new TadileMojoodiViewModel(new Asnad { NoeSanad = NoeSanad.TadilMojoodi });
            vm.SelectedAnbar = anbar;
            vm.AdvancedSearchContent.SearchText = "pich-t";
            // Choosing the warehouse and search text fills one row. Its current stock is the 4 in
            // anbar-t alone, not the 7 bought into anbar-t2.
            var radif = vm.ListOfSelectedKala.Single();
            Assert.Equal(4m, radif.NewKala.Mojoodi);
            radif.MojoodiJadid = 6;
            vm.SaveTadileMojoodiAction();

            Reload();
            Assert.Equal(6m, Mojoodi(anbar, kala));
            // The good's own Mojoodi spans both warehouses: the new 6 plus the untouched 7 gives
            // 13.
            Assert.Equal(13m, ForooshgahContext.Kala.Single(k => k.ID == kala.ID).Mojoodi);
        }

        [Fact]
        public void StocktakingCountSavedIsListedAndTheRoundReopensWithANewTurn()
        {
            Stored(new Anbar { Onvan = "anbar-g" });
            var kala = NewKala("pich-g", 100);
            Buy(PublicFunctions.GetDefaultAnbar(), Stored(new TarafHesabBirooni { Nam = "g" }), kala, 5, 80);

            // -1 is passed here for a fresh count, and a saved round's Doreh is passed further
            // down to reopen it. The table's rows are keyed by the good's ID, which is what
            // Rows.Find takes.
            var vm = new AnbarGardaniViewModel(-1);
            var row = vm.AnbarGardaniList.Table.Rows.Find(kala.ID);
            Assert.Equal(5m, row["MojoodiAvalieh"]);
            row["Turn1"] = 4m;
            vm.SaveCommand.Execute(null);

            Reload();
            // First() assumes the round just saved is the first one listed. TedadTurn 1 counts the
            // single turn entered.
            var doreh = new AnbarGardaniListViewModel().AsnadAnbarGardaniList.First();
            Assert.Equal(1, doreh.TedadTurn);
            var table = new AnbarGardaniViewModel(doreh.Doreh).AnbarGardaniList.Table;
            Assert.Equal(4m, table.Rows.Find(kala.ID)["Turn1"]);
            // Reopening keeps the saved count in Turn1 and offers a Turn2 column for the next
            // count.
            Assert.True(table.Columns.Contains("Turn2"));
        }
    }
}
