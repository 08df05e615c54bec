/*
 * Shows the goods kardex of the current branch for a date range and search text, and prints or
 * exports it. Search fills the grid view model, and both print and export read what that grid then
 * holds, so they reflect the last search rather than running a new query. The constructor takes
 * the default report period and builds the commands. Loading runs the first search only when the
 * screen stands alone.
 */
using System;
using System.IO;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using Mercury.Framework;
using Stimulsoft.Report;

namespace Forooshgah.ViewModel.Report
{
    /// <summary>The goods kardex screen (also shown inside the store report, embedded).</summary>
    public class KardexTedadiRialiKalaViewModel : ViewModel
    {
        /// <summary>
        /// When true, Loading does not search, so the grid stays empty until a search is run.
        /// </summary>
        readonly bool _embedded;

        public KardexTedadiRialiKalaViewModel(bool embedded)
        {
            _embedded = embedded;
            // Seeds both dates through their backing fields, so no change notification is raised
            // before the view binds.
            PublicFunctions.GetReportDatePeriod(out _fromDate, out _toDate);
            SearchCommand = new FrooshgahRelayCommand(obj => Search());
            PrintCommand = new FrooshgahRelayCommand(PrintOnKardexTedadiRialiKalaAction);
        }

        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.KardexTedadiRialiKala);

        public KardexTedadiRialiKalaGridViewModel KardexTedadiRialiKalaGridViewModel { get; } = new KardexTedadiRialiKalaGridViewModel();

        DateTime _fromDate, _toDate;
        public DateTime FromDate { get => _fromDate; set => Set(ref _fromDate, value); }
        public DateTime ToDate { get => _toDate; set => Set(ref _toDate, value); }

        string _searchText = "";
        public string SearchText { get => _searchText; set => Set(ref _searchText, value); }

        public FrooshgahRelayCommand SearchCommand { get; set; }
        public FrooshgahRelayCommand PrintCommand { get; set; }

        public override void Loading()
        {
            // Only the standalone screen searches on show.
            if (!_embedded) Search();
        }

        void Search()
        {
            // Filters by SearchText and the FromDate–ToDate range in App.ShobehJari; the other
            // arguments are passed as fixed values.
            KardexTedadiRialiKalaGridViewModel.SearchOnTafsiliKalaAction(SearchText, FromDate, ToDate, null, null, App.ShobehJari, -1, false, false, 0);
            // The grid is refreshed only after the query has replaced its data.
            KardexTedadiRialiKalaGridViewModel.RefreshGrid();
        }

        public void PrintOnKardexTedadiRialiKalaAction(object obj)
        {
            var report = new StiReport();
            // The template comes from GetReportTemp.
            report.Load(PublicFunctions.GetReportTemp("Forooshgah.Reports.KardexTedadiRiali.mrt"));
            // The template's data source named "Connection" is pointed at the program's own
            // database.
            report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report["AzTarikh"] = Sanad.Shamsi(FromDate);
            report["TaTarikh"] = Sanad.Shamsi(ToDate);
            report["TarikhShamsi"] = Sanad.Shamsi(DateTime.Now);
            // Gives a null variable when App.RialToToman is null, because of the ?. operator.
            report["RialToman"] = App.RialToToman?.ToString();
            // The printout shows the rows already in the grid's KardexList, so it matches the
            // screen.
            report.RegData("KardexList", KardexTedadiRialiKalaGridViewModel.KardexList);
            // Renders before the dialog opens, so PrintViewModel receives finished pages.
            report.Render(false);
            PrintSettings printSettings;
            using (var sh = new SessionHandler())
                printSettings = sh.Session.GetUserSettings<PrintSettings>();
            // The user's saved printer and copy count are passed to the dialog, with the copy
            // count narrowed to short.
            new WindowDialogService().ShowDialog("چاپ", new PrintViewModel(report, printSettings.ReportPrinter, (short)printSettings.TedadPrintReport));
        }

        /// <summary>Asks for the file and writes the kardex on show into it.</summary>
        public void ExportToExcelOnKardexTedadiRialiKalaAction(int sandooghdarId)
        {
            var exportExcelViewModel = new ExportExcelViewModel();
            // Anything but OK from the file dialog, such as cancel, writes nothing.
            if (new WindowDialogService().ShowDialog("خروجی اکسل", exportExcelViewModel) != System.Windows.Forms.DialogResult.OK)
                return;
            try
            {
                KardexTedadiRialiKalaGridViewModel.ExportToExcel(exportExcelViewModel.ExportFileText);
                PersianRadWindow.SuccessfulSaveMessage();
            }
            catch (IOException)
            {
                PersianRadWindow.Error("امکان ساخت فایل در مسیر انتخاب شده وجود ندارد");
            }
        }
    }
}
