/*
 * Builds a Stimulsoft report for the current factor. The method picks the document to print, loads
 * and compiles the template named by ReportName, then flattens the document's rows, the store
 * branch and the counterparty into tables and variables registered on the report. The document is
 * Factor itself when it has an ID. When Factor is unsaved, it is loaded by printSpecFactor from
 * the context set that matches Factor's runtime type. Data is registered in every case except one:
 * no document is found and Factor is not a FactorForoosh, in which case the compiled template is
 * returned bare.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.IO;
using Forooshgah.Helper;
using Forooshgah.Converter;
using Mercury.Framework;
using Stimulsoft.Report;
using Commons.Reactive;
using Spire.Pdf;
using Arvin.Model;
using System.Windows.Resources;
namespace Forooshgah.Service
{
    public partial class FactorService
    {
        /// <summary>
        /// printSpecFactor is the ID of a stored document to print when the in-memory Factor has ID
        /// 0, and -1 makes a missing document an exception; second is only forwarded to
        /// SetPrintParameters.
        /// </summary>
        public StiReport CreateFactorReport(int printSpecFactor = 0, bool second = false)
        {
            int? factorId = Factor.ID;
            SanadKala factor = null;
            // Only an unsaved Factor with a positive printSpecFactor triggers a lookup, and
            // Factor's type picks the table, so printing ID 5 while Factor is a FactorKharid reads
            // FactorKharid row 5; SingleOrDefault leaves factor null when nothing matches or
            // Factor is none of the five types.
            if (Factor.ID == 0 && printSpecFactor > 0)
            {
                factorId = printSpecFactor;
                if (factorId == null)
                    factorId = 0;

                if (Factor is FactorForoosh)
                {
                    factor = ForooshgahContext.FactorForoosh.SingleOrDefault(s => s.ID == factorId);
                }
                else if (Factor is FactorKharid)
                {
                    factor = ForooshgahContext.FactorKharid.SingleOrDefault(s => s.ID == factorId);
                }
                else if (Factor is BargashtAzForoosh)
                {
                    factor = ForooshgahContext.BargashtAzForoosh.SingleOrDefault(s => s.ID == factorId);
                }
                else if (Factor is OdatKharid)
                {
                    factor = ForooshgahContext.OdatKharid.SingleOrDefault(s => s.ID == factorId);
                }
                else if (Factor is Sefaresh)
                {
                    factor = ForooshgahContext.Sefaresh.SingleOrDefault(s => s.ID == factorId);
                }
            }
            else if (((SanadKala)Factor).ID > 0)
            {
                factor = (SanadKala)Factor;
            }
            // The first flag is true only when Factor is a FactorForoosh and no stored document
            // was found, which is the case that falls back to generated rows below.
            SetPrintParameters(Factor is FactorForoosh && factor == null, printSpecFactor, second);
            
            // The template is read using ReportName as it stands after SetPrintParameters.
            var buffer = GetFactorReportTemp(ReportName);

            StiReport report = new StiReport();
            report.Load(buffer);
            #region Factorhaye darayi
                // Templates whose name contains "Darayi" get the tax-item visibility changes
                // before compilation.
                if (ReportName.Contains("Darayi"))
                {
                    FactorForooshVisibleMaliatItems(report);
                }
            #endregion
            #region Stimulsoft.Report.StiOptions.Viewer.Windows
                // These are static viewer options, so they apply to every viewer opened
                // afterwards, not only to this report.
                StiOptions.Viewer.Windows.ShowThumbsPanel = false;
                StiOptions.Viewer.Windows.ShowBookmarksPanel = false;
            #endregion
            report.Compile();

            EList<RadifSanadKala> radifhaSanad = null;
            if (factor == null)
            {
                // A value of -1 means the caller requires a real document, so an
                // ApplicationException is thrown instead of printing anything.
                if (printSpecFactor == -1)
                    throw new ApplicationException("فاکتوری یافت نشد");
                if (Factor is FactorForoosh)
                {
                    // For Demo
                        radifhaSanad = CreateDemoData();
                        // The document of the first generated row becomes factor, so the rest of
                        // the method treats it like a stored sale.
                        factor = (FactorForoosh)radifhaSanad.FirstOrDefault().Sanad;
                }
                else
                {
                    // Other factor types without a stored document get the compiled template with
                    // no data registered.
                    return report;
                }
                
            }
            else
            {
                radifhaSanad = factor.Radifha;
            }

      

            TarafHesab tarafHesabObj = new TarafHesab();
            // The comparison is on the exact type, so only FactorForoosh and FactorKharid supply
            // the counterparty address and phones; anything else keeps an empty TarafHesab.
            if (factor.GetType() == typeof(FactorForoosh))
            {
                tarafHesabObj = ((FactorForoosh)factor)?.TarafMoghabel ?? new TarafHesab();
            }
            else if(factor.GetType() == typeof(FactorKharid))
            {
                tarafHesabObj = ((FactorKharid)factor)?.TarafMoghabel ?? new TarafHesab();
            }
            
            // Header values come from the first row's document, so radifhaSanad must hold at least
            // one row.
            var iFactorSanad = (IFactor)radifhaSanad[0].Sanad;

            decimal mandehHesabTarafHesab = 0;
            // A counterparty marked IsMotefaregheh keeps a balance of zero; otherwise its Mandeh
            // is used, or 0 when null.
            if (!iFactorSanad.TarafMoghabel.IsMotefaregheh)
                mandehHesabTarafHesab = iFactorSanad?.TarafMoghabel?.Mandeh ?? 0;




            string adressTarafMoghabel = tarafHesabObj?.Adress ?? "";
            // With an empty TarafHesab both phone parts are null, so the result is just the three
            // spaces.
            string telephoneTarafHesab = tarafHesabObj?.Telephone + "   " + tarafHesabObj?.TelephoneHamrah;

            KalaToOnvanKalaConverter kalaToOnvanKalaConverter;
            kalaToOnvanKalaConverter = new KalaToOnvanKalaConverter();
            var unitPrice = new UnitPriceConverter();
            // Sum of sale price times quantity over all rows; for example, rows of 1000×3 and
            // 500×2 give 4000.
            decimal sumbahayeAddi = 0;
            foreach (var item in radifhaSanad)
            {
                sumbahayeAddi += (item?.Kala?.GheymatForoosh ?? 0) * (item?.Meghdar ?? 0);
            }
            // A missing row or a null credit limit counts as 0, so mandehEtebar is the limit minus
            // the balance; a limit of 10,000,000 with a balance of 2,500,000 leaves 7,500,000.
            var tarafHesab = ForooshgahContext.TarafHesabBirooni.SingleOrDefault(t => t.ID == iFactorSanad.TarafMoghabel.ID);
            decimal mandehEtebar = (tarafHesab?.MizanEtebar ?? 0) - mandehHesabTarafHesab;
            // Each row becomes one flat record carrying the document-level values as well
            // (balance, credit, counterparty names). NoeMandeh labels a balance of 0 or more as
            // debtor and a negative one as creditor. Radif turns the zero-based Shomareh 0 into
            // "1", and Meghdar drops trailing zeros, so 2.50 prints as "2.5".
            var radifhaSanadStr = radifhaSanad.Select(t => new
            {
                t.ID,
                SanadID = t.Sanad.ID,
                TarafBedehkarID = t.Sanad.TarafBedehkar.ID,
                Shomareh = t.Sanad.Shomareh.ToString(),
                NamTarafBedehkar = t.Sanad.TarafBedehkar.Nam + " " + t.Sanad.TarafBedehkar.NamKhanevadegi,
                MizanEtebar = tarafHesab == null || tarafHesab.MizanEtebar == null || tarafHesab.MizanEtebar == 0 ? "" : tarafHesab.MizanEtebar.ToString() + " ریال",
                TarafMoghabelID = t.Sanad.TarafMoghabel.ID,
                NamTarafMoghabel = t.Sanad.TarafMoghabel.Nam + " " + t.Sanad.TarafMoghabel.NamKhanevadegi,
                NoeMandeh = mandehHesabTarafHesab >= 0 ? "بده كار" : "بستانكار",

                MandehHesabTarafHesab = mandehHesabTarafHesab,
                OnvanKala = kalaToOnvanKalaConverter.Convert(t.Kala.ID, null, "kala", null),
                KalaID = t.Kala.ID.ToString(),
                t.Kala.Barcode,
                KodShenaseh = t.Kala.Kod + "-" + t.Kala.Shenaseh.ToString(),
                t.FactorFaghatDarsad,
                t.FactorDarsadTakhfif,
                t.Kala.TarikhAkharinKharid,
                t.FactorMablaghDia,
                t.FactorMablaghMaliyat,
                MandehSanad = t.Sanad.Mandeh,
                NamKala = t.Kala.Nam,
                t.Kala.Kod,
                t.Kala.Shenaseh,
                t.Kala.nameKalayeTehrani,
                Radif = (t.Shomareh + 1).ToString(),
                GheymatVahed = unitPrice.Convert(t.Kala.GheymatForoosh, null, true, null),
                t.Kala.NamVahed,
                GheymatKol = unitPrice.Convert(t.Kala.GheymatForoosh * t.Meghdar, null, true, null),
                Meghdar = t.Meghdar.ToString("0.#####"),
                Entekhab = false.ToString(),
                GorohKala = t.Kala.NamGorohKalaState == null ? "" : t.Kala.NamGorohKalaState.ToString(),
                t.Sanad.Tarikh,
                Mandeh1 = t.Sanad.Mandeh.ToString(),
                Mandeh2 = t.Sanad.Mandeh.ToString(),
                Mandeh3 = t.Sanad.Mandeh.ToString(),
                Mandeh4 = t.Sanad.Mandeh.ToString(),
                MandehEtebar = mandehEtebar,
                Mandeh5 = t.Sanad.Mandeh.ToString(),
                Mandeh6 = t.Sanad.Mandeh.ToString()
            }).ToList();
            // Two bundled images are read from application resources, and their bytes are copied
            // into each branch record as LeftImage and RightImage.
            var leftImageSource = Application.GetResourceStream(new Uri("Icons\\saipaB.jpg", UriKind.Relative));
            var rightImageSource = Application.GetResourceStream(new Uri("Icons\\iranKhodroA.jpg", UriKind.Relative));

            // Selects the branch row by the document's ShobehID. Null text fields become empty
            // strings, and Telephone joins prefix, number and mobile.
            var q5 = ForooshgahContext.VahedSenfi.Where(x => x.ID == (factor != null ? factor.ShobehID : App.ShobehJari))
                 .Select(v => new
                 {
                     v.ID,
                     Nam = v.Nam ?? "",
                     Telephone = (v.PishShomarehTelephone ?? "") + "-" + (v.Telephone ?? "") + "  " + (v.TelephoneHamrah ?? ""),
                     TelephoneHamrah = v.TelephoneHamrah ?? "",
                     Address = v.Address ?? "",
                     v.Logo,
                     Ostan = v.Shahr != null && v.Shahr.Ostan != null ? v.Shahr.Ostan.Nam ?? "" : "",
                     Shahr = v.Shahr != null ? v.Shahr.Nam ?? "" : "",
                     CodeEghtesadiJadid = v.CodeEghtesadiJadid ?? "",
                     CodePosti = v.CodePosti ?? "",
                     ShomarehSabt = v.ShomarehSabt ?? "",
                     Doornegar = v.Doornegar ?? "",
                     CodeMelli = v.CodeMelli ?? "",
                     LeftImage = ReadFully(leftImageSource.Stream),
                     RightImage = ReadFully(rightImageSource.Stream)
                 })
                     .ToList();



            // Counterparty data and unit captions are registered only for templates other than the
            // plain FactorForoosh.mrt.
            if (report.ReportName != "Forooshgah.Reports.FactorForoosh.mrt")
            {
                // Both the legal-person and the natural-person tables are searched with the
                // counterparty ID.
                var q6_shakhshoghoghi = ForooshgahContext.ShakhsHoghooghi.Where(s => s.ID == iFactorSanad.TarafMoghabel.ID)
                .Select(v => new
                {
                    v.ID,
                    Nam = (v.Nam ?? "") + " " + (v.NamKhanevadegi ?? ""),
                    Telephone = (v.PishShomareh ?? "") + (v.Telephone ?? ""),
                    Address = v.Adress ?? "",
                    Ostan = v.Shahr != null && v.Shahr.Ostan != null ? v.Shahr.Ostan.Nam ?? "" : "",
                    Shahr = v.Shahr != null ? v.Shahr.Nam ?? "" : "",
                    CodePosti = v.CodePosti ?? "",
                    ShomarehEghtesadi = v.ShomarehEghtesadi ?? "",
                    ShomarehSabt = v.ShomarehSabt ?? "",
                    ShenasehMelli = v.ShenasehMelli ?? "",
                    Doornegar = v.Doornegar ?? ""
                })
                .ToList();

                var q6_shakhshaghighi = ForooshgahContext.ShakhsHaghighi.Where(s => s.ID == iFactorSanad.TarafMoghabel.ID)
                .Select(v => new
                {
                    v.ID,
                    Nam = v.Nam + " " + v.NamKhanevadegi,
                    Telephone = (v.PishShomareh ?? "") + (v.Telephone ?? ""),
                    Adress = v.Adress ?? "",
                    Ostan = v.Shahr != null && v.Shahr.Ostan != null ? v.Shahr.Ostan.Nam ?? "" : "",
                    Shahr = v.Shahr != null ? v.Shahr.Nam ?? "" : "",
                    CodePosti = v.CodePosti ?? "",
                    ShenasehMelli = v.CodeMeli ?? "",
                    Doornegar = v.Doornegar ?? ""
                })
                .ToList();
    
                // A natural-person match wins when both tables have a row; if neither does,
                // TarafHesabData is not registered.
                if (q6_shakhshaghighi.Count > 0)
                    report.RegData("TarafHesabData", ToDataTable("TarafHesabData", q6_shakhshaghighi));
                else if (q6_shakhshoghoghi.Count > 0)
                    report.RegData("TarafHesabData", ToDataTable("TarafHesabData", q6_shakhshoghoghi));

                // The Omde template gets its unit label both through the report indexer and as a
                // dictionary variable.
                if (report.ReportName == "Forooshgah.Reports.FactorForooshOmde.mrt")
                {
                    var _factorOmdeUnit = new UnitConverter().Convert(null, null, "(ریال)", null);
                    report["factoromdehunit"] = _factorOmdeUnit;
                    report.Dictionary.Variables["factoromdehunit"].Value = _factorOmdeUnit.ToString();
                }

                // The jamKol caption is set only when ConfigHelper.GetQuabeLio returns true.
                if (ConfigHelper.GetQuabeLio())
                {
                    var _jamKolYadAku = new UnitConverter().Convert(null, null, "(جمع کل (ریال", null);
                    report["jamKol"] = _jamKolYadAku;
                }

                // An empty ReportTypeCaption leaves the template's own caption in place.
                if (ReportTypeCaption != "")
                    report["reportTypeCaption"] = ReportTypeCaption;
            }
            // Row and branch tables are registered for every template, including the plain
            // FactorForoosh one.
            report.RegData("FactorData", ToDataTable("FactorData", radifhaSanadStr));
            report.RegData("ForooshgahData", ToDataTable("ForooshgahData", q5));
            var _unitMablagh = new UnitConverter().Convert(null, null, "(مبلغ قابل پرداخت (ریال", null);
            report["factorunit"] = _unitMablagh;
            // If setting the variable throws, for example when the template defines no factorunit
            // variable, the error is ignored and the indexer value set above remains.
            try
            {
                report.Dictionary.Variables["factorunit"].Value = _unitMablagh.ToString();
            }
            catch { }
            // The balance goes through UnitPriceConverter and back to decimal, so it is printed in
            // the same unit as the row prices.
            mandehHesabTarafHesab = System.Convert.ToDecimal(unitPrice.Convert(mandehHesabTarafHesab, null, true, null));
            report["MandehHesabTarafHesab"] = mandehHesabTarafHesab;
            // Unlike factorunit, these variable assignments are not guarded, so the template must
            // define both balance variables.
            report.Dictionary.Variables["MandehHesabTarafHesab"].Value = mandehHesabTarafHesab.ToString();
            // The previous balance is the converted balance minus the document's Mandeh; a balance
            // of 5000 and a document of 1200 give 3800.
            report["PreMandehHesabTarafHesab"] = mandehHesabTarafHesab - iFactorSanad.Mandeh;
            report.Dictionary.Variables["PreMandehHesabTarafHesab"].Value = (mandehHesabTarafHesab - iFactorSanad.Mandeh).ToString();

            return report;
        }
    }
}
