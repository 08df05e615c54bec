/*
 * Builds and prints one of five reports from a dictionary of named parameters. Print picks a
 * report class by ReportType and fills its properties from keys made with the ReportVariables
 * member names. It then calls SetPrintParameter with the embedded .mrt template name. A missing
 * key throws KeyNotFoundException, a value boxed as the wrong type throws InvalidCastException,
 * and a ReportType with no case does nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Reports;
using Forooshgah.Reports.ReportManager;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;

namespace Forooshgah.Service
{
    class PrintService : IPrintService
    {
        public PrintService()
        {
        }

        /// <summary>
        /// Callers must supply every key the chosen report reads, each keyed by the ReportVariables
        /// member's ToString() name.
        /// </summary>
        public void Print(ReportType reportType, Dictionary<string, object> dic)
        {
            switch (reportType)
            {
                case ReportType.KartextTedadiRiali:
                    // Dates are unboxed as DateTime?, so a stored null is accepted.
                    // DorehMaliJariId uses a direct int cast, so a value boxed as long or short
                    // throws. KalaName calls ToString on the value and throws if it is null.
                    KardexTedadiRialiKalaReport kardexTedadiRialiKalaReport = new KardexTedadiRialiKalaReport()
                    {
                        FromDate = (DateTime?)dic[ReportVariables.KardexTedadiRialiKala_fromDate.ToString()],
                        ToDate = (DateTime?)dic[ReportVariables.KardexTedadiRialiKala_toDate.ToString()],
                        KalaName = dic[ReportVariables.KardexTedadiRialiKala_KalaName.ToString()].ToString(),
                        DorehMaliJariId = (int)dic[ReportVariables.KardexTedadiRialiKala_dorehMaliJariId.ToString()]

                    };
                    kardexTedadiRialiKalaReport.SetPrintParameter("Forooshgah.Reports.KardexTedadiRiali.mrt");
                    break;
                case ReportType.MoroorGardeshMaliTarafHesab:
                    // Ids are parsed from the value's text, so a boxed int, a long or a numeric
                    // string all work, but a null value throws on ToString.
                    MoroorGardeshMaliTarafHesabReport moroorGardeshMaliTarafHesabReport = new MoroorGardeshMaliTarafHesabReport()
                    {
                        FromDate = (DateTime?)dic[ReportVariables.MoroorGardeshMaliTarafHesab_fromDate.ToString()],
                        ToDate = (DateTime?)dic[ReportVariables.MoroorGardeshMaliTarafHesab_toDate.ToString()],
                        TarafHesabId = int.Parse(dic[ReportVariables.MoroorGardeshMaliTarafHesab_tarafHesabId.ToString()].ToString()),
                        ShobehJariId = int.Parse(dic[ReportVariables.MoroorGardeshMaliTarafHesab_shobehJariId.ToString()].ToString()),
                    };

                    // The Rial/Toman setting is copied only when the application has one;
                    // otherwise RialToman is not assigned here.
                    if (App.RialToToman != null)
                    {
                        moroorGardeshMaliTarafHesabReport.RialToman = App.RialToToman.Value;
                    }
                    moroorGardeshMaliTarafHesabReport.SetPrintParameter("Forooshgah.Reports.MoroorGardeshMaliTarafHesabReport.mrt");

                    break;
                case ReportType.TasviehFactorTarafHesab:
                    // Same parameter shape and Rial/Toman handling as the previous case, with its
                    // own keys and template.
                    Reports.ReportManager.TasviehFactorTarafHesabReport tasviehFactorTarafHesabReport = new Reports.ReportManager.TasviehFactorTarafHesabReport()
                    {
                        FromDate = (DateTime?)dic[ReportVariables.TasviehFactorTarafHesab_fromDate.ToString()],
                        ToDate = (DateTime?)dic[ReportVariables.TasviehFactorTarafHesab_toDate.ToString()],
                        TarafHesabId = int.Parse(dic[ReportVariables.TasviehFactorTarafHesab_tarafHesabId.ToString()].ToString()),
                        ShobehJariId = int.Parse(dic[ReportVariables.TasviehFactorTarafHesab_shobehJariId.ToString()].ToString()),
                    };

                    if (App.RialToToman != null)
                    {
                        tasviehFactorTarafHesabReport.RialToman = App.RialToToman.Value;
                    }
                    tasviehFactorTarafHesabReport.SetPrintParameter("Forooshgah.Reports.TasviehFactorTarafHesabReport.mrt");

                    break;
                case ReportType.MoroorGardeshMaliTarafHesabKhas:
                    MoroorGardeshMaliTarafHesabKhasReport moroorGardeshMaliTarafHesabKhas =
                        new MoroorGardeshMaliTarafHesabKhasReport()
                        {
                            TarafHesabId =
                                int.Parse(dic[ReportVariables.MoroorGardeshMaliTarafHesabKhas_TarafHesabId.ToString()].ToString()),
                            FromDate = (DateTime?)dic[ReportVariables.MoroorGardeshMaliTarafHesabKhas_fromDate.ToString()],
                            ToDate = (DateTime?)dic[ReportVariables.MoroorGardeshMaliTarafHesabKhas_toDate.ToString()]
                        };

                    // Both dates are turned into Persian-calendar strings for the report header.
                    // .Value throws InvalidOperationException if either date was stored as null,
                    // although the other reports accept null dates.
                    moroorGardeshMaliTarafHesabKhas.AzSearchDate = new Arash.PersianDate(moroorGardeshMaliTarafHesabKhas.FromDate.Value).ToString();
                    moroorGardeshMaliTarafHesabKhas.TaSearchDate = new Arash.PersianDate(moroorGardeshMaliTarafHesabKhas.ToDate.Value).ToString();

                    moroorGardeshMaliTarafHesabKhas.SetPrintParameter("Forooshgah.Reports.MoroorGardeshMaliTarafHesabkhas.mrt");
                    break;

                case ReportType.SoodZyan:
                    var soodZyanReport = new SoodZyanReport();
                    // Every figure is unboxed as decimal, so an int or double stored in the
                    // dictionary throws. Some keys differ from the property names: MaliatForoosh
                    // comes from JamMaliatAvarez and HazinehAmiliati from HazinehAmaliate.
                    var sodoZyanData = new SoodZyan()
                    {
                        SoodNakhales = (decimal)dic[ReportVariables.SoodZyan_SoodNakhales.ToString()],
                        SoodKhales = (decimal)dic[ReportVariables.SoodZyan_SoodKhales.ToString()],
                        SoodAmaliate = (decimal)dic[ReportVariables.SoodZyan_SoodAmaliate.ToString()],
                        BahayeTamamShodehKalayeForooshRafte = (decimal)dic[ReportVariables.SoodZyan_BahayeTamamShodehKalayeForooshRafteh.ToString()],
                        HazinehAmiliati = (decimal)dic[ReportVariables.SoodZyan_HazinehAmaliate.ToString()],
                        MaliatForoosh = (decimal)dic[ReportVariables.SoodZyan_JamMaliatAvarez.ToString()],
                        KhalesForoosh = (decimal)dic[ReportVariables.SoodZyan_KhalesForoosh.ToString()],
                    };

                    // Unlike the other reports, this one receives a ready SoodZyan object as its
                    // data rather than filter values such as dates and ids.
                    soodZyanReport.SoodZyanDataReport = sodoZyanData;
                    
                    soodZyanReport.SetPrintParameter("Forooshgah.Reports.SoodZyanReport.mrt");
                    break;

            }
        }
    }
}
