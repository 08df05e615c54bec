/*
 * Drives FactorViewModel, the invoice screen's view model, against the DataFixture test database.
 * The cases are sale, purchase, return, order conversion, percentage discount, scale receipts and
 * an empty invoice. Each test stores its own warehouse, party and goods under names unique to it,
 * builds the invoice with NewFactor or from a stored document, and persists it through
 * DirectTasvieh or TalighFactorAction. It then calls Reload before querying ForooshgahContext and
 * reading stock through Mojoodi. The constructor sets the static App licence and app-type values
 * before every test.
 */
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.ViewModel.KharidForoosh;
using Mercury.Framework;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    /// <summary>The invoice screen's jobs through FactorViewModel, on the test database.</summary>
    public class FactorTests : IClassFixture<DataFixture>
    {
        public FactorTests()
        {
            // What a passed licence check leaves.
            App.LicenseState = "{\"level\":\"3\",\"type\":\"1\"}";
            App.AppType = "1";
        }

        /// <summary>
        /// Builds a view model on a new, unsaved document (SanadID 0) of the given type.
        /// referenceId names a source document for returns and order conversions, with 0 meaning
        /// none. The warehouse is assigned after construction.
        /// </summary>
        static FactorViewModel NewFactor(NoeSanad noeSanad, Anbar anbar, TarafHesab tarafHesab, int referenceId = 0)
        {
            var vm = new FactorViewModel(new Asnad { SanadID = 0, NoeSanad = noeSanad }, referenceId, true, false, tarafHesab);
            vm.Factor.Anbar = anbar;
            return vm;
        }

        [Fact]
        public void SaleInvoiceOfTwoGoodsIsSuspendedThenSettledInCashForWhatTheCardLeaves()
        {
            var anbar = Stored(new Anbar { Onvan = "forooshgah" });
            var moshtari = Stored(new ShakhsHaghighi { Nam = "Reza" });
            var chay = NewKala("chay-f", 1000);
            var ghand = NewKala("ghand-f", 250);

            var vm = NewFactor(NoeSanad.Foroosh, anbar, moshtari);
            // The asserted figures fit three chay at 1000 and one ghand at 250: two rows, four
            // units, and 3 × 1000 + 250 = 3250.
            vm.AddKala(chay, 2);
            vm.KalaSearchViewModel.SearchText = "ghand-f";
            vm.AddKala(chay);
            Assert.Equal(2, vm.TedadRadifha);
            Assert.Equal(4m, vm.TedadAghlam);
            Assert.Equal(3250m, vm.Factor.SarJam);
            // Suspending stores the invoice without giving it a document number, so ShomarehSanad
            // stays 0.
            vm.TalighFactorAction();
            Assert.Equal(0, vm.Factor.ShomarehSanad);

            Reload();
            // Reopening from the stored Asnad row by ID brings both rows back.
            vm = new FactorViewModel(ForooshgahContext.Asnad.Single(a => a.ID == vm.Factor.ID));
            Assert.Equal(2, vm.TedadRadifha);
            vm.Payments.Add(new KartBeKart { Mablagh = 1000 });
            // The card payment of 1000 leaves 3250 − 1000 = 2250 to pay.
            Assert.Equal(2250m, vm.Mandeh);
            // Settling pays the remainder in cash. The stored receipt shows 2250 cash and 1000
            // card, the balance is 0 and a number is assigned.
            Assert.True(vm.DirectTasvieh(false, false));

            Reload();
            var stored = ForooshgahContext.FactorForoosh.Single(f => f.ID == vm.Factor.ID);
            Assert.Equal(EntityState.Confirmed, stored.State);
            Assert.True(stored.ShomarehSanad > 0);
            Assert.Equal(0m, stored.Mandeh);
            var daryaft = ForooshgahContext.SanadDaryaftPardakht.Single(d => d.Factor.ID == stored.ID);
            Assert.Equal(2250m, daryaft.MablaghNaghd);
            Assert.Equal(1000m, daryaft.MablaghKart);
            // Three chay are sold with no purchase before them, so stock in this warehouse goes to
            // −3.
            Assert.Equal(-3m, Mojoodi(anbar, chay));
        }

        [Fact]
        public void SaleWithNoWarehouseOrPartyGivenTakesTheFirstRunsDefaultWarehouseAndMiscellaneousParty()
        {
            var kala = NewKala("motefaregheh-f", 400);
            // No warehouse or party is given. The asserts show the sale goes to a miscellaneous
            // party and its 2 units leave the default warehouse.
            var vm = new FactorViewModel(new Asnad { SanadID = 0, NoeSanad = NoeSanad.Foroosh });
            vm.AddKala(kala, 2);
            Assert.True(vm.DirectTasvieh(false, false));

            Reload();
            Assert.True(ForooshgahContext.FactorForoosh.Single(f => f.ID == vm.Factor.ID).TarafMoghabel.IsMotefaregheh);
            Assert.Equal(-2m, Mojoodi(PublicFunctions.GetDefaultAnbar(), kala));
        }

        [Fact]
        public void PurchaseInvoiceTakesThePurchasePriceLessTheDiscountAndBringsGoodsIn()
        {
            var anbar = Stored(new Anbar { Onvan = "kharid" });
            var taminKonandeh = Stored(new ShakhsHoghooghi { Nam = "Pakhsh" });
            var berenj = Stored(new Kala { Onvan = "berenj-f", Gheymat = 700, GheymatForoosh = 900 });

            var vm = NewFactor(NoeSanad.Kharid, anbar, taminKonandeh);
            vm.AddKala(berenj, 5);
            // Purchases use Gheymat (700), not GheymatForoosh (900): 5 × 700 = 3500, less 10% =
            // 3150, and stock rises by 5.
            vm.JamTakhfifDarsadi = 10;
            Assert.True(vm.DirectTasvieh(false, false));

            Reload();
            var stored = ForooshgahContext.FactorKharid.Single(f => f.ID == vm.Factor.ID);
            Assert.Equal(3150m, stored.SarJam);
            Assert.Equal(5m, Mojoodi(anbar, berenj));
            // The payment document is a Pardakht both when queried directly and when listed
            // through FactorService.
            Assert.IsType<Pardakht>(ForooshgahContext.SanadDaryaftPardakht.Single(d => d.Factor.ID == stored.ID));
            Assert.IsType<Pardakht>(Assert.Single(new Service.FactorService(stored.ID).SanadDaryaftPardakhtList));
        }

        [Fact]
        public void SaleReturnIsMadeFromASavedInvoiceAndTakesItsGoodsBack()
        {
            var anbar = Stored(new Anbar { Onvan = "bargasht" });
            var moshtari = Stored(new ShakhsHaghighi { Nam = "Sara" });
            var roghan = NewKala("roghan-f", 2000);
            var foroosh = NewFactor(NoeSanad.Foroosh, anbar, moshtari);
            foroosh.AddKala(roghan, 2);
            Assert.True(foroosh.DirectTasvieh(false, false));
            Reload();

            // A return given the sale's ID and no party takes its type, its party, its reference
            // number and its rows from that sale: 2 × 2000 = 4000.
            var vm = NewFactor(NoeSanad.BargashtAzForoosh, anbar, null, foroosh.Factor.ID);
            Assert.IsType<BargashtAzForoosh>(vm.Factor);
            Assert.Equal(moshtari.ID, vm.Factor.TarafMoghabel.ID);
            Assert.Equal(foroosh.Factor.ID, vm.Factor.ShomarehSanadMarja);
            Assert.Equal(4000m, vm.Factor.SarJam);
            Assert.True(vm.DirectTasvieh(false, false));

            Reload();
            // Stock returns from −2 after the sale to 0 after the return.
            Assert.Equal(0m, Mojoodi(anbar, roghan));
        }

        [Fact]
        public void PaidOrderBecomesASaleInvoiceWithNothingLeftToPay()
        {
            var anbar = Stored(new Anbar { Onvan = "sefaresh" });
            var sefaresh = NewFactor(NoeSanad.Sefaresh, anbar, Stored(new ShakhsHaghighi { Nam = "Ali" }));
            sefaresh.AddKala(NewKala("khorma-f", 3000), 2);
            // The order is settled in full: 2 × 3000 = 6000.
            Assert.True(sefaresh.DirectTasvieh(false, false));
            Reload();

            var vm = NewFactor(NoeSanad.Foroosh, anbar, null, sefaresh.Factor.ID);
            // A sale built from the paid order starts with nothing left to pay, and the stored
            // settlement is the order's 6000.
            Assert.Equal(0m, vm.Mandeh);
            Assert.True(vm.DirectTasvieh(false, false));

            Reload();
            var stored = ForooshgahContext.FactorForoosh.Single(f => f.ID == vm.Factor.ID);
            Assert.Equal(0m, stored.Mandeh);
            Assert.Equal(6000m, stored.MablaghTasvieh);
        }

        [Fact]
        public void PercentageDiscountIsGivenToARowAddedAfterIt()
        {
            var vm = NewFactor(NoeSanad.Foroosh, Stored(new Anbar { Onvan = "takhfif" }), null);
            // The 10% set before any row exists still applies to the row added later: 2 × 500 =
            // 1000, less 10% = 900.
            vm.JamTakhfifDarsadi = 10;
            vm.AddKala(NewKala("panir-f", 500), 2);
            Assert.Equal(900m, vm.Factor.SarJam);
        }

        [Fact]
        public void ReceiptTheScaleSendsAddsItsGoodsToTheInvoiceShownUntilItsScreenIsGone()
        {
            var scale = RadinScale();
            var panir = Stored(new Kala { Onvan = "panir-t", Code = 9101, GheymatForoosh = 400 });
            var vm = NewFactor(NoeSanad.Foroosh, Stored(new Anbar { Onvan = "tarazo" }), null);

            // PLU 9101 matches the goods Code 9101; 1.5 units at 400 give 600 on one row.
            scale.RaiseInvoice(new MKII.Net.InvoiceDetail { PluId = 9101, Amount = 1.5m });
            var radif = Assert.Single(vm.RadifSanadKalaList);
            Assert.Equal((panir.ID, 1.5m, 600m), (radif.Kala.ID, radif.Meghdar, vm.Factor.SarJam));
            // After Disposing, a second receipt adds nothing, so the unit count stays 1.5.
            vm.Disposing();
            scale.RaiseInvoice(new MKII.Net.InvoiceDetail { PluId = 9101, Amount = 1.5m });
            Assert.Equal(1.5m, vm.TedadAghlam);
        }

        [Fact]
        public void InvoiceWithoutRowsIsRefusedAndNothingIsStored()
        {
            var vm = NewFactor(NoeSanad.Foroosh, Stored(new Anbar { Onvan = "khali" }), null);
            // An invoice with no rows is refused, and its ID stays 0 because nothing was stored.
            Assert.False(vm.DirectTasvieh(false, false));
            Assert.Equal(0, vm.Factor.ID);
        }
    }
}
