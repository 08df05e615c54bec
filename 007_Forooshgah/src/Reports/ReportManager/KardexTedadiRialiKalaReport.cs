/*
 * Builds the goods kardex report by running the kardex search on a
 * KardexTedadiRialiKalaGridViewModel, loading the named report template, attaching the dates and
 * the grid's rows, and rendering it. The user's saved PrintSettings then choose between the WPF
 * preview and the print dialog. On the dialog path, the base class's ReportPrinter and ReportCount
 * keep the chosen printer and copy count.
 */
using System;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.ViewModel.Report;
using Mercury.Framework;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;

namespace Forooshgah.Reports.ReportManager
{
    /// <summary>
    /// Print of the goods kardex of the goods named KalaName over FromDate..ToDate, through the
    /// print dialog (or the preview, when the user's print settings ask for it).
    /// </summary>
    public class KardexTedadiRialiKalaReport : ReportManager
    {
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string KalaName { get; set; }
        public int DorehMaliJariId { get; set; }

        public override void Print(StiReport report) => PrintAsPdf(report);

        public override StiReport SetPrintParameter(string reportName)
        {
            var grid = new KardexTedadiRialiKalaGridViewModel();
            // A null date is searched as today, while the report's date variables below stay empty
            // for it.
            grid.SearchOnTafsiliKalaAction(KalaName, FromDate ?? DateTime.Today, ToDate ?? DateTime.Today, null, null, App.ShobehJari, -1, false, false, 0);
            grid.RefreshGrid();
            var report = new StiReport();
            report.Load(PublicFunctions.GetReportTemp(reportName));
            report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report["AzTarikh"] = FromDate == null ? "" : Sanad.Shamsi(FromDate.Value);
            report["TaTarikh"] = ToDate == null ? "" : Sanad.Shamsi(ToDate.Value);
            report["TarikhShamsi"] = Sanad.Shamsi(DateTime.Now);
            report["RialToman"] = App.RialToToman?.ToString();
            report.RegData("KardexList", grid.KardexList);
            // Rendered here, before either path, so the preview and the print dialog both receive
            // finished pages.
            report.Render();
            PrintSettings printSettings;
            using (var sh = new SessionHandler())
                printSettings = sh.Session.GetUserSettings<PrintSettings>();
            if (printSettings.PrintPriviewReportActive)
            {
                report.ShowWithWpf(System.Windows.Application.Current?.MainWindow);
                // The preview path returns no report; callers get the report only after the print
                // dialog.
                return null;
            }
            ReportPrinter = printSettings.ReportPrinter;
            // TedadPrintReport is narrowed to short, and PrintViewModel turns a count of zero or
            // less into one copy.
            ReportCount = (short)printSettings.TedadPrintReport;
            new WindowDialogService().ShowDialog("چاپ", new PrintViewModel(report, ReportPrinter, ReportCount));
            return report;
        }
    }
}
