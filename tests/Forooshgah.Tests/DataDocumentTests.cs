/*
 * Confirms a warehouse transfer on the entities themselves, with no screen, then cancels it. After
 * each step it checks both warehouses' stock.
 */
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
        public void WarehouseTransferMovesStockBetweenWarehousesAndCancelTakesItBack()
        {
            var mabda = Stored(new Anbar { Onvan = "mabda" });
            var maghsad = Stored(new Anbar { Onvan = "maghsad" });
            var kala = NewKala("berenj", 500);
            Buy(mabda, Stored(new TarafHesabBirooni { Nam = "pakhsh" }), kala, 8, 300);

            // A type with Zarib 0 and a destination warehouse makes the transfer. Of the 8 units
            // bought, moving 5 leaves 3 in mabda and 5 in maghsad.
            var sanad = new SanadAnbar { Anbar = mabda, AnbarMaghsad = maghsad, NoeSanadAnbar = Stored(new NoeSanadAnbar { Onvan = "enteghal", Zarib = 0 }) };
            sanad.AfterCreation();
            sanad.Radifha.Add(new RadifSanadKala { Kala = kala, Meghdar = 5 });
            UnitOfWork.Run(() => sanad.Confirm());
            Reload();
            Assert.Equal(3m, Mojoodi(mabda, kala));
            Assert.Equal(5m, Mojoodi(maghsad, kala));

            // Cancelling the stored copy gives back 8 and 0 and marks the document Canceled.
            // Afterwards EbtalAvailable reads false, so no second cancellation is offered.
            var stored = ForooshgahContext.SanadAnbar.Single(s => s.ID == sanad.ID);
            Assert.True(stored.EbtalAvailable());
            stored.Ebtal();
            Reload();
            Assert.Equal(8m, Mojoodi(mabda, kala));
            Assert.Equal(0m, Mojoodi(maghsad, kala));
            Assert.Equal(EntityState.Canceled, ForooshgahContext.SanadAnbar.Single(s => s.ID == sanad.ID).State);
            Assert.False(stored.EbtalAvailable());
        }
    }
}
