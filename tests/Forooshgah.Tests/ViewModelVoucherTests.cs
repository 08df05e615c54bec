/*
 * Stores a confirmed financial voucher with a debit row and a credit row of 500 each on ledger
 * 1101, both tied to one employee with Markaz 7. It then checks the cells that ExportSanadMali
 * writes for those two rows in the first worksheet.
 */
using System.IO;
using System.Linq;
using Mercury.Framework;
using OfficeOpenXml;
using Xunit;
using static Forooshgah.Tests.DataFixture;

namespace Forooshgah.Tests
{
    /// <summary>The financial vouchers' Excel export, on the test database.</summary>
    public class ViewModelVoucherTests : IClassFixture<DataFixture>
    {
        [Fact]
        public void VoucherExportWritesEachRowWithItsLedgerAccountItsSideAndItsDetailCenter()
        {
            var karmand = Stored(new Karmand { Nam = "sanad", NamKhanevadegi = "mali", Markaz = 7 });
            var moein = Stored(new HesabMoein { Moein = 1101, Onvan = "sandoogh" });
            var sanad = new SanadMali();
            sanad.AfterCreation();
            sanad.Sandooghdar = karmand;
            // The debit row points at a detail node and the credit row at a virtual node; this
            // choice decides which centre column gets the 7.
            sanad.Radifha.Add(new RadifSanadMali { ShomarehRadif = 1, Moein = moein, IsBedehkar = true, Mablagh = 500, NoeMarkaz = NoeMarkaz.DetailNode, Markaz = karmand });
            sanad.Radifha.Add(new RadifSanadMali { ShomarehRadif = 2, Moein = moein, Mablagh = 500, NoeMarkaz = NoeMarkaz.VirtualNode, Markaz = karmand });
            UnitOfWork.Run(() => sanad.Confirm());
            Reload();

            var file = Path.Combine(Path.GetTempPath(), "sanad-mali-test.xlsx");
            new ViewModel.DaryaftPardakht.AsnadMaliListViewModel().ExportSanadMali(file);
            using (var p = new ExcelPackage(new FileInfo(file)))
            {
                var ws = p.Workbook.Worksheets.First();
                // Row 2 is the debit row: ledger 1101 in column 10, 500 debit, 0 credit, and
                // centre 7 in column 15. Row 3 is the credit row, with the centre in column 17 and
                // the employee's name in column 18.
                Assert.Equal(new[] { "1101", "1405", "500", "0", "7", "" }, new[] { 10, 6, 13, 14, 15, 17 }.Select(c => ws.Cells[2, c].Text));
                Assert.Equal(new[] { "0", "500", "", "7", "sanad" }, new[] { 13, 14, 15, 17, 18 }.Select(c => ws.Cells[3, c].Text));
                // Nothing follows the two voucher rows.
                Assert.Null(ws.Cells[4, 1].Value);
            }
        }
    }
}
