/*
 * Checks the settlement of a party's account. TasviehHesabViewModel lists the party's unsettled
 * invoices and builds a settlement document, and TasviehHesabDaryaftPardakhtViewModel pays that
 * document from a cash row and saves it. The tests reuse Confirmed from ViewModelListTests and the
 * fixture helpers, and set the passed-licence state in the constructor as the other view model
 * tests do.
 */
using System.Linq;
using Mercury.Framework;
using Xunit;
using static Forooshgah.Tests.DataFixture;
using static Forooshgah.Tests.ViewModelListTests;

namespace Forooshgah.Tests
{
    /// <summary>The settlement of a party's account, on the test database.</summary>
    public class ViewModelSettlementTests : IClassFixture<DataFixture>
    {
        public ViewModelSettlementTests()
        {
            App.LicenseState = "{\"level\":\"3\",\"type\":\"1\"}";
            App.AppType = "1";
        }

        [Fact]
        public void SettlementOfAPartyPaysItsUnsettledInvoicesOrTheSelectedOneByTheirBalance()
        {
            var anbar = Stored(new Anbar { Onvan = "tasvieh" });
            var moshtari = Stored(new ShakhsHaghighi { Nam = "tasvieh" });
            var kala = NewKala("tasvieh-k", 100);
            // Three sales of 1, 2 and 4 units at 100 each are made with Sell's flag set. The first
            // two stay unsettled and the third is settled on confirmation, so 2 invoices are
            // listed and 100 + 200 = 300 is due.
            var aval = Confirmed(Sell(anbar, moshtari, true, (kala, 1)), false);
            Confirmed(Sell(anbar, moshtari, true, (kala, 2)), false);
            Confirmed(Sell(anbar, moshtari, true, (kala, 4)), true);

            var vm = new ViewModel.DaryaftPardakht.TasviehHesabViewModel(moshtari);
            Assert.Equal(2, vm.SanadList.Count);
            var sanadTasvieh = vm.CreateSanadTasvieh();
            Assert.Equal(300m, sanadTasvieh.MablaghDastoorDaryaftPardakht);
            Assert.True(sanadTasvieh.ShouldCreateDaryaft);
            // Selecting one invoice narrows the document to a single row carrying that invoice's
            // balance of 100.
            vm.SelectedSanad = vm.SanadList.Single(a => a.SanadID == aval.ID);
            Assert.Equal(100m, Assert.Single(vm.CreateSanadTasvieh().Radifha).MablaghTasviehAinFactor);

            var screen = new ViewModel.DaryaftPardakht.TasviehHesabDaryaftPardakhtViewModel(true, vm.CreateSanadTasvieh());
            ((ViewModel.Common.PaymentListViewModel)screen.PaymentListViewModel).RadifSanadDaryaftPardakhtList.Add(new Naghdi { Mablagh = 100 });
            screen.SaveTasvihHesabDaryaftPardakhtAction(null);
            Reload();
            Assert.Equal(0m, ForooshgahContext.FactorForoosh.Single(f => f.ID == aval.ID).Mandeh);
            Assert.Equal(VazeyatTasvieh.Tasvieh, ForooshgahContext.FactorForoosh.Single(f => f.ID == aval.ID).VazeyatTasvieh);
            Assert.Single(new ViewModel.DaryaftPardakht.TasviehHesabViewModel(moshtari).SanadList);
        }

        [Fact]
        public void SettlementOfASupplierPaysItsPurchaseInvoice()
        {
            var taminKonandeh = Stored(new TarafHesabBirooni { Nam = "tasvieh-t" });
            // 7 units at 80 bought from the supplier make 7 × 80 = 560 to pay.
            Buy(Stored(new Anbar { Onvan = "tasvieh-t" }), taminKonandeh, NewKala("tasvieh-t", 100), 7, 80);

            var screen = new ViewModel.DaryaftPardakht.TasviehHesabDaryaftPardakhtViewModel(true, new ViewModel.DaryaftPardakht.TasviehHesabViewModel(taminKonandeh).CreateSanadTasvieh());
            Assert.Equal(560m, screen.KolMablaghGhabelDaryaftPardakht);
            ((ViewModel.Common.PaymentListViewModel)screen.PaymentListViewModel).RadifSanadDaryaftPardakhtList.Add(new Naghdi { Mablagh = 560 });
            // Paying 560 in cash clears both the invoice list and the party's Mandeh.
            screen.SaveTasvihHesabDaryaftPardakhtAction(null);
            Reload();
            Assert.Empty(new ViewModel.DaryaftPardakht.TasviehHesabViewModel(taminKonandeh).SanadList);
            Assert.Equal(0m, ForooshgahContext.TarafHesab.Single(t => t.ID == taminKonandeh.ID).Mandeh);
        }
    }
}
