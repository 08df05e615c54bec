/*
 * Shows invoices for the sales reports inside a report screen. That screen passes every filter
 * value, including which invoice types to show, into ApplyFilterOnFactors. That method maps the
 * report's original-date choice onto a time type and hands the rows that the base Filter finds to
 * SetSanadList. PrintAction fills a Stimulsoft report with those rows and today's Shamsi date,
 * renders it, and opens a print dialog. The dialog uses the user's report printer and number of
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.ViewModel.KharidForoosh;
using Mercury.Framework;
using Stimulsoft.Report;

namespace Forooshgah.ViewModel.Report
{
    /// <summary>
    /// The invoice grid of the sales reports: the invoice list's filter with the report's
    /// warehouse, cashier and original-date choice, and a print of the rows found.
    /// </summary>
    public class ForooshReportGridViewModel : FactorListViewModel
    {
        /// <summary>
        /// The type list starts empty because each filter call supplies the invoice types.
        /// </summary>
        public ForooshReportGridViewModel()
            : base(new List<NoeSanad>())
        {
        }

        /// <summary>The report that holds the grid runs its searches.</summary>
        public override void Loading()
        {
        }

        public void ApplyFilterOnFactors(string searchText, DateTime firstDayOfWeek, Anbar anbar, List<NoeSanad> noeFactorList, bool tasviehShodehHa, bool tasviehNaShodehHa,
            bool talighShodehHa, bool ebtalShodehHa, SearchTimeTypeEnum searchTimeType, DateTime fromDate, DateTime toDate, Karmand sandooghdar, bool isTarikhAsli, int shobehId)
        {
            // The original-date choice only changes a Between search into AsliBetween; other time
            // types are left as they are.
            if (isTarikhAsli && searchTimeType == SearchTimeTypeEnum.Between)
                searchTimeType = SearchTimeTypeEnum.AsliBetween;
            // A null search text is passed on as an empty string.
            SetSanadList(Filter(searchText ?? "", firstDayOfWeek, anbar, noeFactorList, tasviehShodehHa, tasviehNaShodehHa, talighShodehHa, ebtalShodehHa,
                searchTimeType, fromDate, toDate, sandooghdar, shobehId));
        }

        public void PrintAction(object obj)
        {
            var report = new StiReport();
            report.Load(PublicFunctions.GetReportTemp("Forooshgah.Reports.ForooshReportGrid.mrt"));
            // The template reaches the database through a connection registered as "Connection".
            report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report["TarikhShamsi"] = Sanad.Shamsi(DateTime.Now);
            // With no search run yet, SanadList may be null, and an empty list is printed.
            report.RegData("SanadList", (SanadList ?? new Commons.Reactive.EList<Asnad>()).ToList());
            // The report is rendered before the dialog opens, without showing Stimulsoft's
            // progress window.
            report.Render(false);
            PrintSettings printSettings;
            // The session is disposed as soon as the print settings are read.
            using (var sh = new SessionHandler())
                printSettings = sh.Session.GetUserSettings<PrintSettings>();
            new WindowDialogService().ShowDialog("چاپ", new PrintViewModel(report, printSettings.ReportPrinter, (short)printSettings.TedadPrintReport));
        }
    }
}
