/*
 * Checks the credit-customer and profit-loss reports against documents confirmed on the entities,
 * without screens. The credit test sells on credit and settles the sale through a SanadTasvieh and
 * its receipt. It then expects the report, the invoice and the party's turnover summary all to
 * read zero. The profit-loss test compares figures with a snapshot taken before its own sales,
 * since other tests may already have sold on the same day.
 */
using System;
using System.Linq;
using Forooshgah;
using Mercury.Framework;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    public class DataReportTests : IClassFixture<DataFixture>
    {
        [Fact]
        public void CreditSaleShowsInCreditCustomersUntilASettlementPaysIt()
        {
            var anbar = Stored(new Anbar { Onvan = "D" });
            var moshtari = Stored(new ShakhsHaghighi { Nam = "Reza", MizanEtebar = 10000 });
            var kala = NewKala("panir", 2000);
            var factor = Sell(anbar, moshtari, true, (kala, 2));
            UnitOfWork.Run(() => factor.Confirm());

            // A 10000 credit limit less a 4000 credit sale (2 × 2000) leaves 6000 of credit.
            var row = ForooshgahContext.MoshtarianEtebari(DateTime.Today, DateTime.Today, moshtari.ID, -1).Single();
            Assert.Equal(4000m, row.EtebariTasviehNashodeh);
            Assert.Equal(6000m, row.MandehEtebar);

            var tasvieh = new SanadTasvieh { TarafMoghabel = moshtari };
            tasvieh.AfterCreation();
            // Every open credit invoice of this party is added at its full Mandeh. The settlement
            // therefore calls for a receipt of exactly that sum, which is paid below in cash.
            foreach (var fac in ForooshgahContext.AsnadForTasvieh.Where(a => a.TarafMoghabelID == moshtari.ID && a.IsEtebari == true).ToList())
                tasvieh.Radifha.Add(new RadifSanadTasvieh { Factor = ForooshgahContext.SanadKalaWithIDWithoutTarafMoghabelAndFetch(fac.SanadID), MablaghTasviehAinFactor = fac.Mandeh });
            Assert.True(tasvieh.ShouldCreateDaryaft);
            var daryaft = tasvieh.Daryaft();
            daryaft.Radifha.Add(new Naghdi { Mablagh = tasvieh.MablaghDastoorDaryaftPardakht });
            UnitOfWork.Run(() => daryaft.Confirm());

            Reload();
            Assert.Equal(0m, ForooshgahContext.MoshtarianEtebari(DateTime.Today, DateTime.Today, moshtari.ID, -1).Single().EtebariTasviehNashodeh);
            Assert.Equal(0m, ForooshgahContext.FactorForoosh.Single(f => f.ID == factor.ID).Mandeh);
            Assert.Equal(0m, ForooshgahContext.KholasehMoroorGardeshMaliTarafHesabEntekhabShodeh(DateTime.Today, DateTime.Today, moshtari.ID, -1).MandehTajamoeiPayanDoreh);
        }

        [Fact]
        public void ProfitLossTakesCostOfGoodsSoldFromPurchasesAndSkipsCancelledInvoices()
        {
            var from = DateTime.Today.AddDays(1);
            var anbar = Stored(new Anbar { Onvan = "E" });
            var party = Stored(new TarafHesabBirooni { Nam = "y" });
            var kala = NewKala("shir", 1000);
            Buy(anbar, party, kala, 10, 600);
            // The snapshot is taken after the purchase but before the sales, so only the sales
            // below show in the differences.
            var before = ForooshgahContext.SoodZyanFunction(DateTime.Today, DateTime.Today, -1).Single();

            var sale = Sell(anbar, party, false, (kala, 4));
            UnitOfWork.Run(() => sale.Confirm());
            var cancelled = Sell(anbar, party, false, (kala, 1));
            UnitOfWork.Run(() => cancelled.Confirm());
            cancelled.Ebtal();

            // Four units sell for 4 × 1000 = 4000 at a cost of 4 × 600 = 2400, which gives 1600
            // gross. The cancelled one-unit sale adds nothing, and tomorrow's range holds no sales
            // at all.
            var sood = ForooshgahContext.SoodZyanFunction(DateTime.Today, DateTime.Today, -1).Single();
            Assert.Equal(4000m, sood.KhalesForoosh - before.KhalesForoosh);
            Assert.Equal(2400m, sood.BahayeTamamShodehKalayeForooshRafte - before.BahayeTamamShodehKalayeForooshRafte);
            Assert.Equal(1600m, sood.SoodNakhales - before.SoodNakhales);
            Assert.Equal(0m, ForooshgahContext.SoodZyanFunction(from, from, -1).Single().KhalesForoosh);
        }
    }
}
