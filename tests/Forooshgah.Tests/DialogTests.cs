/*
 * Exercises dialog view models on the test database: quick goods entry, and the bank branch dialog
 * with its country, province and city lists. Each test checks the DialogResult the dialog ends
 * with and what reached the database.
 */
using System.Linq;
using System.Windows.Forms;
using Forooshgah.ViewModel.Dialog;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    /// <summary>The dialogs' jobs through their view models, on the test database.</summary>
    public class DialogTests : IClassFixture<DataFixture>
    {
        [Fact]
        public void QuickGoodsEntryRefusesAGoodWithoutATitleThenSavesItWithItsUnitAndSalePriceForEveryPriceAndCloses()
        {
            Stored(new VahedKala { Onvan = "adad" });
            var vm = new KalaQuickDialogViewModel("6260001000017", true);
            var closed = false;
            vm.RequestCloseDialog += (s, e) => closed = true;
            // Saving with no title keeps the dialog open and leaves the good unsaved, with its ID
            // still 0.
            vm.SaveCommand.Execute(null);
            Assert.False(closed);
            Assert.Equal(0, vm.CurrentKala.ID);
            vm.CurrentKala.Onvan = "shir";
            vm.CurrentKala.GheymatForoosh = 500;

            vm.SaveCommand.Execute(null);

            Assert.Equal(DialogResult.Yes, vm.DialogResult);
            Assert.True(closed);
            Reload();
            var kala = ForooshgahContext.Kala.Single(k => k.Barcode == "6260001000017");
            Assert.Equal("shir", kala.Onvan);
            // The good takes the first unit listed as both its unit and its warehouse unit. The
            // entered sale price is also written to GheymatHamkar and GheymatOmdeh.
            Assert.Equal(vm.VahedList[0].ID, kala.Vahed.ID);
            Assert.Equal(kala.Vahed.ID, kala.VahedAnbar.ID);
            Assert.Equal(500m, kala.GheymatHamkar);
            Assert.Equal(500m, kala.GheymatOmdeh);
        }

        [Fact]
        public void BankBranchOpensOnItsCitysProvinceAndCountryAndClosingDropsTheEdits()
        {
            var iran = Stored(new Keshvar { Nam = "Iran" });
            var tehran = Stored(new Ostan { Nam = "Tehran", Keshvar = iran });
            Stored(new Ostan { Nam = "Bavaria", Keshvar = Stored(new Keshvar { Nam = "Germany" }) });
            var shahr = Stored(new Shahr { Nam = "Rey", Ostan = tehran });
            var shobeh = Stored(new ShobehBank { Nam = "Markazi", Bank = Stored(new Bank { NamBank = "Melli" }), Shahr = shahr });

            var vm = new ShobehBankViewModel(shobeh);
            Assert.Equal(iran.ID, vm.SelectedKeshvar.ID);
            // Only Iran's province is offered, so Bavaria, which belongs to Germany, is left out.
            // The same check is repeated after ShahrList has been read, showing that reading the
            // cities leaves the provinces as they were.
            Assert.Equal(new[] { tehran.ID }, vm.OstanList.Select(o => o.ID));
            Assert.Contains(vm.ShahrList, s => s.ID == shahr.ID);
            Assert.Equal(new[] { tehran.ID }, vm.OstanList.Select(o => o.ID));
            Assert.Equal(new[] { shahr.ID }, vm.ShahrList.Select(s => s.ID));

            vm.CurrentShobehBank.Nam = "Tajrish";
            // Closing gives Cancel, and the branch object passed in still reads Markazi
            // afterwards.
            vm.CloseCommand.Execute(null);
            Assert.Equal(DialogResult.Cancel, vm.DialogResult);
            Assert.Equal("Markazi", shobeh.Nam);
        }

        [Fact]
        public void NewBankBranchIsAcceptedWithOk()
        {
            // With no branch passed in, OstanList is null. Saving a named new branch ends with OK,
            // not the Yes the goods dialog returns.
            var vm = new ShobehBankViewModel(null);
            Assert.Null(vm.OstanList);
            vm.CurrentShobehBank.Nam = "Vanak";

            vm.SaveCommand.Execute(null);

            Assert.Equal(DialogResult.OK, vm.DialogResult);
        }
    }
}
