using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mercury.Framework;
using OfficeOpenXml;

namespace Forooshgah.ViewModel.Report
{
    /// <summary>One good's quantity and value at the start of the period, in, out and at its end.</summary>
    public class KardexTedadiRialiKalaRow
    {
        public int KalaID { get; set; }
        public string Code { get; set; }
        public string Onvan { get; set; }
        public decimal MeghdarAval { get; set; }
        public decimal MablaghAval { get; set; }
        public decimal MeghdarVared { get; set; }
        public decimal MablaghVared { get; set; }
        public decimal MeghdarSader { get; set; }
        public decimal MablaghSader { get; set; }
        public decimal MeghdarMandeh => MeghdarAval + MeghdarVared - MeghdarSader;
        public decimal MablaghMandeh => MablaghAval + MablaghVared - MablaghSader;
    }

    /// <summary>
    /// Quantity and value kardex of the goods over the confirmed documents of the current year:
    /// purchases and sale returns bring goods in, sales and purchase returns take them out,
    /// warehouse documents move them by their kind. Purchases count at their price, the rest at
    /// the rows' cost.
    /// </summary>
    public class KardexTedadiRialiKalaGridViewModel : ViewModel
    {
        List<KardexTedadiRialiKalaRow> _kardexList = new List<KardexTedadiRialiKalaRow>();
        List<KardexTedadiRialiKalaRow> _found = new List<KardexTedadiRialiKalaRow>();

        public List<KardexTedadiRialiKalaRow> KardexList { get => _kardexList; set => Set(ref _kardexList, value); }

        public void ClearGrid() => KardexList = new List<KardexTedadiRialiKalaRow>();

        /// <summary>Shows what the last search found (the search may run off the UI thread).</summary>
        public void RefreshGrid() => KardexList = _found;

        static int Zarib(Sanad sanad, int anbarId)
        {
            switch (sanad)
            {
                case FactorKharid _:
                case BargashtAzForoosh _:
                    return 1;
                case FactorForoosh _:
                case OdatKharid _:
                    return -1;
                case SanadAnbar s when s.NoeSanadAnbar?.Zarib == 0:
                    return anbarId <= 0 ? 0 : s.AnbarMaghsad?.ID == anbarId ? 1 : s.Anbar?.ID == anbarId ? -1 : 0;
                case SanadAnbar s:
                    return s.NoeSanadAnbar?.Zarib ?? 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Rows of the goods whose title or code holds searchText (of kalaId when not -1), in the
        /// warehouse and branch when given (-1, 0 or null for all) and of the cashier when not 0;
        /// with faghatBaGardesh only goods that moved in the period. isTarikhAsli dates invoices by
        /// their original date.
        /// </summary>
        public void SearchOnTafsiliKalaAction(string searchText, DateTime fromDate, DateTime toDate, Anbar anbar, Arz arz, int shobehId, int kalaId, bool faghatBaGardesh, bool isTarikhAsli, int sandooghdarId)
        {
            var dorehMaliId = ForooshgahContext.DorehMaliJari?.ID ?? 0;
            DateTime from = fromDate.Date, to = toDate.Date.AddDays(1);
            var anbarId = anbar?.ID ?? -1;
            var text = searchText ?? "";
            var radifha = ForooshgahContext.RadifSanadKala
                .Where(r => r.Sanad.State == EntityState.Confirmed && r.Sanad.DorehMali.ID == dorehMaliId && r.Sanad.Tarikh < to)
                .Where(r => kalaId == -1 || r.Kala.ID == kalaId)
                .Where(r => text == "" || r.Kala.Onvan.Contains(text) || r.Kala.Code.ToString().Contains(text))
                .ToList()
                .Where(r => (shobehId <= 0 || r.Sanad.Shobeh?.ID == shobehId) && (sandooghdarId == 0 || r.Sanad.Sandooghdar?.ID == sandooghdarId))
                .Where(r => anbarId <= 0 || ((SanadKala)r.Sanad).Anbar?.ID == anbarId || (r.Sanad as SanadAnbar)?.AnbarMaghsad?.ID == anbarId);
            var rows = new Dictionary<int, KardexTedadiRialiKalaRow>();
            foreach (var r in radifha)
            {
                var zarib = Zarib(r.Sanad, anbarId);
                if (zarib == 0 || r.Kala == null) continue;
                var tarikh = isTarikhAsli ? ((SanadKala)r.Sanad).TarikhFactorAsli ?? r.Sanad.Tarikh : r.Sanad.Tarikh;
                if (tarikh >= to) continue;
                if (!rows.TryGetValue(r.Kala.ID, out var row))
                    rows[r.Kala.ID] = row = new KardexTedadiRialiKalaRow { KalaID = r.Kala.ID, Code = r.Kala.Code.ToString(), Onvan = r.Kala.Onvan };
                var mablagh = r.Sanad is FactorKharid ? r.Meghdar * r.BahayeVahed : r.BahayeTamamShodeh;
                if (tarikh < from) { row.MeghdarAval += zarib * r.Meghdar; row.MablaghAval += zarib * mablagh; }
                else if (zarib > 0) { row.MeghdarVared += r.Meghdar; row.MablaghVared += mablagh; }
                else { row.MeghdarSader += r.Meghdar; row.MablaghSader += mablagh; }
            }
            _found = rows.Values.Where(r => !faghatBaGardesh || r.MeghdarVared != 0 || r.MeghdarSader != 0).OrderBy(r => r.Onvan).ToList();
        }

        /// <summary>Writes the rows on show into a new workbook at fileName.</summary>
        public void ExportToExcel(string fileName)
        {
            using (var package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add("Kardex");
                var headers = new[] { "کد", "عنوان", "مقدار اول دوره", "مبلغ اول دوره", "مقدار وارده", "مبلغ وارده", "مقدار صادره", "مبلغ صادره", "مقدار مانده", "مبلغ مانده" };
                for (var c = 0; c < headers.Length; c++)
                    sheet.Cells[1, c + 1].Value = headers[c];
                for (var i = 0; i < KardexList.Count; i++)
                {
                    var r = KardexList[i];
                    var values = new object[] { r.Code, r.Onvan, r.MeghdarAval, r.MablaghAval, r.MeghdarVared, r.MablaghVared, r.MeghdarSader, r.MablaghSader, r.MeghdarMandeh, r.MablaghMandeh };
                    for (var c = 0; c < values.Length; c++)
                        sheet.Cells[i + 2, c + 1].Value = values[c];
                }
                package.SaveAs(new FileInfo(fileName));
            }
        }
    }
}
