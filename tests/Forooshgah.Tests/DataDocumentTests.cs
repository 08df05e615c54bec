using System;
using System.Linq;
using Forooshgah;
using Mercury.Framework;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    public class DataDocumentTests : IClassFixture<DataFixture>
    {
        [Fact]
        public void SaleInvoiceIsSuspendedThenConfirmedWithCashAndReadBackNumberedSettledAndStockMoved()
        {
            var anbar = Stored(new Anbar { Onvan = "A" });
            var moshtari = Stored(new ShakhsHaghighi { Nam = "Ali" });
            var chay = NewKala("chay", 1000);
            var ghand = NewKala("ghand", 250);
            Buy(anbar, moshtari, chay, 10, 600);

            var factor = Sell(anbar, moshtari, false, (chay, 3), (ghand, 2));
            factor.Radifha[0].NoeTakhfif = NoeTakhfif.Mablaghi;
            factor.Radifha[0].Takhfif = 100;
            factor.ValidateForTaligh();
            Assert.True(factor.IsValid);
            factor.Save();
            Assert.Equal(EntityState.Saved, factor.State);
            Assert.Equal(0, factor.ShomarehSanad);

            var last = ForooshgahContext.FactorForoosh.Max(f => (int?)f.ShomarehSanad) ?? 0;
            var tasvieh = factor.TasviehGheyrNaghdi(false, false);
            tasvieh.Radifha.Add(new Naghdi { Mablagh = 3400 });
            factor.Tasvieh = tasvieh;
            factor.Validate();
            UnitOfWork.Run(() => factor.Confirm());

            Reload();
            var stored = ForooshgahContext.FactorForoosh.Single(f => f.ID == factor.ID);
            Assert.Equal(last + 1, stored.ShomarehSanad);
            Assert.Equal(EntityState.Confirmed, stored.State);
            Assert.Equal(3500m, stored.JamGhablAzKasrVaEzafeh);
            Assert.Equal(3400m, stored.SarJam);
            Assert.Equal(0m, stored.Mandeh);
            Assert.Equal(VazeyatTasvieh.Tasvieh, stored.VazeyatTasvieh);
            Assert.Equal(2, stored.Radifha.Count);
            Assert.Equal(7m, Mojoodi(anbar, chay));
            Assert.Equal(-2m, ForooshgahContext.Kala.Single(k => k.ID == ghand.ID).Mojoodi);
            Assert.Equal(3400m, ForooshgahContext.SanadDaryaftPardakht.Single(d => d.Factor.ID == factor.ID).SarJam);

            var next = Sell(anbar, moshtari, false, (ghand, 1));
            UnitOfWork.Run(() => next.Confirm());
            Assert.Equal(last + 2, next.ShomarehSanad);
        }

        [Fact]
        public void InvoiceWithoutRowsIsInvalidAndItsConfirmationStoresNothing()
        {
            var anbar = Stored(new Anbar { Onvan = "B" });
            var factor = Sell(anbar, null, false);
            factor.Validate();
            Assert.False(factor.IsValid);
            Assert.Throws<ValidationException>(() => UnitOfWork.Run(() => factor.Confirm()));
            Reload();
            Assert.Equal(0, factor.ID);
        }

        [Fact]
        public void WarehouseTransferMovesStockBetweenWarehousesAndCancelTakesItBack()
        {
            var mabda = Stored(new Anbar { Onvan = "mabda" });
            var maghsad = Stored(new Anbar { Onvan = "maghsad" });
            var kala = NewKala("berenj", 500);
            Buy(mabda, Stored(new TarafHesabBirooni { Nam = "pakhsh" }), kala, 8, 300);

            var sanad = new SanadAnbar { Anbar = mabda, AnbarMaghsad = maghsad, NoeSanadAnbar = Stored(new NoeSanadAnbar { Onvan = "enteghal", Zarib = 0 }) };
            sanad.AfterCreation();
            sanad.Radifha.Add(new RadifSanadKala { Kala = kala, Meghdar = 5 });
            UnitOfWork.Run(() => sanad.Confirm());
            Reload();
            Assert.Equal(3m, Mojoodi(mabda, kala));
            Assert.Equal(5m, Mojoodi(maghsad, kala));

            var stored = ForooshgahContext.SanadAnbar.Single(s => s.ID == sanad.ID);
            Assert.True(stored.EbtalAvailable());
            stored.Ebtal();
            Reload();
            Assert.Equal(8m, Mojoodi(mabda, kala));
            Assert.Equal(0m, Mojoodi(maghsad, kala));
            Assert.Equal(EntityState.Canceled, ForooshgahContext.SanadAnbar.Single(s => s.ID == sanad.ID).State);
            Assert.False(stored.EbtalAvailable());
        }

        [Fact]
        public void StockAdjustmentSetsTheNewStock()
        {
            var anbar = Stored(new Anbar { Onvan = "C" });
            var kala = NewKala("roghan", 900);
            Buy(anbar, Stored(new TarafHesabBirooni { Nam = "x" }), kala, 4, 700);
            TadilMojoodiKala.Tadil(new[] { new TadilMojoodiKala { Kala = kala, MeghdarJadid = 9 } }, anbar);
            Reload();
            Assert.Equal(9m, Mojoodi(anbar, kala));
        }
    }
}
