/*
 * Builds a Stimulsoft report for the current factor. It first picks what to print: the bound
 * Factor, a stored document looked up by ID, or demo rows for an unsaved sale. It then loads and
 * compiles the template named by ReportName. Next it projects the rows, the issuing branch and the
 * counterparty into tables registered on the report, and sets report variables for captions and
 * the counterparty balance last. Every FactorData row repeats document-level totals and flags
 * taken from that row's Sanad, alongside its own item fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Mercury.Framework;
using System.Net.Http;
using System.Data;
using System.Collections.Generic;
using Forooshgah.Converter;
using Forooshgah.Helper;
using Newtonsoft.Json;
using Stimulsoft.Report;
using System.IO.Ports;
using System.Printing;
using Commons.Reactive;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Security.Cryptography.X509Certificates;
using Path = System.IO.Path;
using CustomerDisplay;
using System.Security.Cryptography;

namespace Forooshgah.Service
{
    public partial class FactorService
    {
         /// <summary>
         /// printSpecFactor selects a stored document by ID when the bound Factor is unsaved (ID
         /// 0). Zero prints the bound Factor or demo data, and -1 turns a missing document into an
         /// error instead of a fallback.
         /// </summary>
         public StiReport CreateFactorReport2(int printSpecFactor = 0)
        {
            IList<RadifSanadKala> radifFactor;
            SanadKala factor = null;
            int? factorId = Factor.ID;
            // A positive printSpecFactor is honoured only while Factor.ID is 0; a Factor with a
            // positive ID is printed as itself.
            if (Factor.ID == 0 && printSpecFactor > 0)
            {
                factorId = printSpecFactor;
                if (factorId == null)
                {
                    factorId = 0;
                }
                // The runtime type of Factor picks which table is searched, so the ID is matched
                // only against documents of the same kind; an unlisted type or an unmatched ID
                // leaves factor null.
                if (Factor is FactorForoosh)
                    factor = ForooshgahContext.FactorForoosh.SingleOrDefault(s => s.ID == factorId);
                else if (Factor is FactorKharid)
                    factor = ForooshgahContext.FactorKharid.SingleOrDefault(s => s.ID == factorId);
                else if (Factor is BargashtAzForoosh)
                    factor = ForooshgahContext.BargashtAzForoosh.SingleOrDefault(s => s.ID == factorId);
                else if (Factor is OdatKharid)
                    factor = ForooshgahContext.OdatKharid.SingleOrDefault(s => s.ID == factorId);
                else if (Factor is Sefaresh)
                    factor = ForooshgahContext.Sefaresh.SingleOrDefault(s => s.ID == factorId);
            }
            else if (((SanadKala)Factor).ID > 0)
            {
                factor = (SanadKala)Factor;
            }

            // The flag is true only for a sale factor with no document found, which is the same
            // case that later prints demo rows.
            SetPrintParameters(Factor is FactorForoosh && factor == null);
            byte[] factorReportTemp = GetFactorReportTemp(ReportName);
            StiReport report = new StiReport();
            report.Load(factorReportTemp);
            // Templates whose name contains "Darayi" get an extra pass over their tax items before
            // compiling.
            if (ReportName.Contains("Darayi"))
            {
                FactorForooshVisibleMaliatItems(report);
            }
            // These are global viewer options, so they also apply to any report shown afterwards.
            StiOptions.Viewer.Windows.ShowThumbsPanel = false;
            StiOptions.Viewer.Windows.ShowBookmarksPanel = false;
            // The template is compiled before any data is known, so the early return below still
            // hands back a compiled report with no data registered.
            report.Compile();


            if (factor == null)
            {
                // With Factor.ID 0 and -1 this throw is always reached, because the lookup above
                // runs only for positive values.
                if (printSpecFactor == -1)
                {
                    throw new ApplicationException("فاکتوری یافت نشد");
                }
                // Only a sale factor falls back to generated demo rows; other document kinds
                // return the bare template.
                if (Factor is FactorForoosh)
                {
                    radifFactor = CreateDemoData();
                }
                else
                {
                    return report;
                }
            }
            else
            {
                radifFactor = factor.Radifha;
            }

            // Counterparty details come from the first row's Sanad, so the row list needs at least
            // one entry. mandehTarafMoghabel stays 0 for an IsMotefaregheh counterparty, which
            // blanks CodemandehTarafHesab and leaves Pardakhti with no balance part.
            var tarafHesab = (IFactor)radifFactor[0].Sanad;
            var mandehTarafMoghabel = 0.0m;
            if (!tarafHesab.TarafMoghabel.IsMotefaregheh)
            {
                mandehTarafMoghabel = tarafHesab.TarafMoghabel.Mandeh;
            }

            var adressTarafMoghabel = ((IFactor)radifFactor[0].Sanad).TarafMoghabel.Adress;

            var telephoneTarafHesab = ((IFactor)radifFactor[0].Sanad).TarafMoghabel.Telephone + "   " + ((IFactor)radifFactor[0].Sanad).TarafMoghabel.TelephoneHamrah;

            // Besides BarcodeKala, the projection splits the row price for items whose catalog
            // GheymatForoosh is at least 10000 into Gheymat/11 and the remaining ten elevenths.
            // For example, Gheymat 11000 gives BarcodeKalaAvarezAzesh 1000 and
            // BarcodeKalaGheymatForoosh 10000, while cheaper items show 0 and the full price.
            var kalaToOnvanKalaConverter = new KalaToOnvanKalaConverter();
            var unitPrice = new UnitPriceConverter();
            // sumbahayeAddi is the catalog value of the rows, using Kala.GheymatForoosh rather
            // than the charged Gheymat. Rows 1000×2 and 500×1 give 2500. When it is not positive,
            // the barcode name fields are blank and GheymatOmde is 0.
            var sumbahayeAddi = 0.0m;
            // The same total drives GheymatOmde. A positive TakhfifNaghdi is used as it stands;
            // otherwise a non-installment document gets sum − sum/1.09, so 10900 gives 900, and an
            // installment document divides by 1 and gets 0.
            foreach (var radif in radifFactor)
            {
                sumbahayeAddi += radif.Kala.GheymatForoosh * radif.Meghdar;
            }

            // Radif is the row's 1-based position in its Sanad's Radifha. KhalesQabelPardakht and
            // FactorMotekhalefePardakhtMablagh are both Mablagh minus TakhfifNaghdi, MaliatAzesh,
            // KasreAzKol and AvarezAzesh, rounded to whole units. TamKhalesPardakhtAz is 1 only
            // when that net equals MablaghNaghd exactly. Pardakhti adds the absolute balance to
            // the unpaid part: a balance of -300 with Mablagh 5000 and MablaghNaghd 2000 gives
            // 3300. The balance code is empty for 0, with one label for positive balances and
            // another for negative ones.
            var factorData = radifFactor.Select(radif => new
            {
                radif.ID,
                SanadID = radif.Sanad.ID,
                KalaNam = radif.Kala.Nam,
                NoeSanad = radif.Sanad.NoeSanad,
                NoeSanadNam = radif.Sanad.NoeSanadNam,
                Radif = radif.Sanad.Radifha.IndexOf(radif) + 1,
                KalaID = radif.GetKalaID(),
                Gheymat = Math.Round(radif.Gheymat, 2),
                ManbaPulID = radif.GetManbaPulID(),
                BarcodeKala = kalaToOnvanKalaConverter.Convert(radif.Kala, null, null, null),
                radif.NatijeAmaliatMojodi,
                factorCode = radif.Sanad.ShomarehKamel,
                EghdamKonnandeNam = radif.Sanad.TarafMoghabel.Nam + " " +
                (radif.Sanad.TarafMoghabel.NamKhanevadegi ?? ""),
                GheymatForoosh = Math.Round(radif.Gheymat, 2),
                Meghdar = Math.Round(radif.Meghdar, 2),
                FinalGheymatForoosh = Math.Round(radif.Kala.GheymatForoosh, 0),
                vazn = Math.Round(radif.Gheymat * radif.NatijeAmaliatMojodi, 0),
                radif.Kala.GheymatTamamShodeh,
                GheymatTamamShodehMahsol = 0,
                TarikhSanadMiladi = radif.Sanad.Tarikh.ToDate(),
                SanadTarikh = radif.Sanad.Tarikh,
                EghdamKonnandeNamKhanevadegi = radif.Sanad.TarafMoghabel.NamKhanevadegi,
                radif.Sanad.TarafMoghabel.NamPedar,
                QabelPardakht = Math.Round(Convert.ToDecimal(radif.Sanad.QabelPardakht), 0),
                KhalesQabelPardakht =
                Math.Round(Convert.ToDecimal(radif.Sanad.Mablagh - radif.Sanad.TakhfifNaghdi - radif.Sanad.MaliatAzesh -
                                             radif.Sanad.KasreAzKol - radif.Sanad.AvarezAzesh), 0),
                PardakhtAz = Math.Round(Convert.ToDecimal(radif.Sanad.MablaghNaghd), 0),
                TamKhalesPardakhtAz =
                (radif.Sanad.Mablagh - radif.Sanad.TakhfifNaghdi - radif.Sanad.MaliatAzesh - radif.Sanad.KasreAzKol -
                 radif.Sanad.AvarezAzesh) == radif.Sanad.MablaghNaghd
                ? 1
                : 0,
                Pardakhti =
                Math.Round(
                Convert.ToDecimal(Math.Abs(mandehTarafMoghabel) + (radif.Sanad.Mablagh -
                           radif.Sanad.MablaghNaghd)), 0),
                CodemandehTarafHesab = mandehTarafMoghabel == 0 ? "" : mandehTarafMoghabel > 0 ? "بس" : "ایضا",

                FactorMotekhalefePardakhtMablagh = Math.Round(Convert.ToDecimal(radif.Sanad.Mablagh - radif.Sanad.TakhfifNaghdi - radif.Sanad.MaliatAzesh - radif.Sanad.KasreAzKol - radif.Sanad.AvarezAzesh), 0),
                EntezarKhanevadegi = radif.Kala.EntezarKhanevadegi,
                BarcodeKalaShenaseh = sumbahayeAddi > 0 ? radif.Kala.ShenasehKala : "",
                BarcodeKalaNam = sumbahayeAddi > 0 ? radif.Kala.ShenasehKala + ", " + radif.Kala.Namkamel : "",
                BarcodeKalaAvarezAzesh =
                Math.Round(radif.Kala.GheymatForoosh >= 10000 ? radif.Gheymat / 11 : 0, 2),
                BarcodeKalaGheymatForoosh =
                Math.Round(radif.Kala.GheymatForoosh >= 10000 ? radif.Gheymat - radif.Gheymat / 11 : radif.Gheymat, 2),
                BarcodeKalaRaqam = radif.Sanad.ShomarehKamel,
                UnitNam = radif.Kala.VahedKham.Nam,
                GheymatOmde = sumbahayeAddi > 0
            ? radif.Sanad.TakhfifNaghdi > 0
                ? radif.Sanad.TakhfifNaghdi
                : (sumbahayeAddi - (sumbahayeAddi /
                                    (radif.Sanad.VaziatPardakht != VaziatPardakht.Aghsat
                                     ? 1.09m
                                     : 1m)))
            : 0,
                Cheho = (radif.Sanad.VaziatPardakht == VaziatPardakht.Aghsat ? "قسط" : "چک"),
                LogoMelbenexVas = ConfigHelper.GetPakhshSense() ? Path.Combine(ConfigHelper.GetFolderImages(), "MelbenexVas.png") : "",
                NamTahvil = radif.Sanad.NamTahvil,
                TozihatNaqliMojodi = radif.Sanad.TozihatNaqliMojodi,
                TozihatTanziminKonandeh = radif.Sanad.TozihatTanziminKonandeh,
                TozihaatFactorParent = radif.Sanad.TozihatColorFactor,

                radif.TozihatRadif,
                radif.BarcodeNotebook

            }).ToList();

            // Both images are read into byte arrays inside the branch projection, so the branch
            // row carries the pictures themselves rather than paths.
            var leftImageSource = Application.GetResourceStream(new Uri(@"Icons\saipaB.jpg", UriKind.Relative));
            var rightImageSource = Application.GetResourceStream(new Uri(@"Icons\iranKhodroA.jpg", UriKind.Relative));
            // The branch comes from the document's ShobehID, or from App.ShobehJari when demo rows
            // are printed.
            var forooshgah = ForooshgahContext.VahedSenfi.Where(x => x.ID == (factor != null ? factor.ShobehID : App.ShobehJari)).Select(
                v =>
            new
            {
                v.ID,
                v.Nam,
                Telephone = v.PishShomarehTelephone + v.Telephone,
                v.TelephoneHamrah,
                v.Address,
                v.Logo,
                Ostan = v.Shahr.Ostan.Nam,
                Shahr = v.Shahr.Nam,
                v.CodeEghtesadiJadid,
                v.CodePosti,
                v.ShomarehSabt,
                v.Doornegar,
                v.CodeMelli,
                LeftImage = ReadFully(leftImageSource.Stream),
                RightImage = ReadFully(rightImageSource.Stream)
            }).ToList();
            // The counterparty ID is searched in both ShakhsHoghooghi and ShakhsHaghighi, and the
            // choice between the two results is made at registration.
            var tarafHesabShakhsHoghoghis =
            ForooshgahContext.ShakhsHoghooghi.Where(s => s.ID == ((IFactor)radifFactor[0].Sanad).TarafMoghabel.ID).Select(v =>
            new
            {
                v.ID,
                Nam = v.Nam + " " + v.NamKhanevadegi,
                Telephone = v.PishShomareh + v.Telephone,
                v.Adress,
                Ostan = v.Shahr.Ostan.Nam,
                Shahr = v.Shahr.Nam,
                v.CodePosti,
                v.ShomarehEghtesadi,
                v.ShomarehSabt,
                v.ShenasehMelli,
                v.Doornegar
            }).ToList();
            var tarafHesabShakhsHaghighis =
            ForooshgahContext.ShakhsHaghighi.Where(s => s.ID == ((IFactor)radifFactor[0].Sanad).TarafMoghabel.ID).Select(v =>
            new
            {
                v.ID,
                Nam = v.Nam + " " + v.NamKhanevadegi,
                Telephone = v.PishShomareh + v.Telephone,
                v.Adress,
                Ostan = v.Shahr.Ostan.Nam,
                Shahr = v.Shahr.Nam,
                v.CodePosti,
                ShenasehMelli = v.CodeMeli,
                v.Doornegar
            }).ToList();
            report.RegData("FactorData", ToDataTable("FactorData", factorData));
            report.RegData("ForooshgahData", ToDataTable("ForooshgahData", forooshgah));
            // When both tables match, the ShakhsHaghighi row wins. When neither matches,
            // TarafHesabData is not registered at all.
            if (tarafHesabShakhsHaghighis.Count > 0)
            {
                report.RegData("TarafHesabData", ToDataTable("TarafHesabData", tarafHesabShakhsHaghighis));
            }
            else if (tarafHesabShakhsHoghoghis.Count > 0)
            {
                report.RegData("TarafHesabData", ToDataTable("TarafHesabData", tarafHesabShakhsHoghoghis));
            }

            // Each caption is passed to UnitConverter as the converter parameter with a null
            // value, and the converted result is stored in a report variable.
            object factorunit = new UnitConverter().Convert(null, null, "(مبلغ قابل پرداخت (ریال", null);
            report["factorunit"] = factorunit;
            report["factoromdehunit"] = new UnitConverter().Convert(null, null, "(ریال)", null);
            // jamKol is set only when GetMelbenexYadak is true, so otherwise the template gets no
            // value for it.
            if (ConfigHelper.GetMelbenexYadak())
            {
                object jamKol = new UnitConverter().Convert(null, null, "(جمع کل (ریال", null);
                report["jamKol"] = jamKol;
            }
            // An empty ReportTypeCaption leaves the template's own value for reportTypeCaption
            // untouched.
            if (ReportTypeCaption != "") { report["reportTypeCaption"] = ReportTypeCaption; }
            // Unlike mandehTarafMoghabel, this is the counterparty's raw Mandeh, not zeroed for an
            // IsMotefaregheh counterparty.
            report["MandehHesabTarafHesab"] = ((IFactor)radifFactor[0].Sanad).TarafMoghabel.Mandeh;
            return report;
        }
    }
}
