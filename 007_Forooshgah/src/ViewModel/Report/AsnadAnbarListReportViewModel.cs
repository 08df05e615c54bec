/*
 * Backs a report screen that queries AsnadAnbarReport rows by date range, NoeSanadAnbar, Anbar,
 * KalaName text and branch, then prints them with a Stimulsoft template embedded in the assembly.
 * A search clears the list, runs the database query on a worker thread and raises change
 * notification back on the calling thread. A fiscal-period change from MainWindowViewModel resets
 * the dates and searches again. Printing renders the embedded template once against the SQL
 * connection, reloads that output, registers the current results as a DataTable and fills report
 * variables from the screen state. It then opens either a WPF preview or the app's own print
 * dialog, depending on the user's PrintSettings.
 */
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight;
using Mercury.Framework;
using EPPlus = OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Forooshgah.ViewModel.Report
{
    class AsnadAnbarListReportViewModel : ViewModel
    {
        public override bool HasPermission
        {
            // Read on every access, so the result follows the current user's permissions rather
            // than a value fixed at construction.
            get => PermissionHandler.HasPermission(Permissions.AsnadAnbarListReport);
        }

        /// <summary>
        /// Starts empty so bindings and the count checks in the print action never see null.
        /// </summary>
        private List<AsnadAnbarReport> _AsnadAnbarReportList = new List<AsnadAnbarReport>();
        public string selectedReport { get; set; }
        /// <summary>
        /// Manifest resource name of the template; GetFactorReportTemp also derives the temp file
        /// name from it by replacing ".mrt" with ".tmp".
        /// </summary>
        private string reportName = "Forooshgah.Reports.AsnadAnbarListReport.mrt";

        public AsnadAnbarListReportViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(SearchAsnadAnbarAction);
            PrintCommand = new FrooshgahRelayCommand(PrintAsnadAnbarReportAction);
            Forooshgah.Common.HelpIndexing.Index = HelpIndedx.AsnadAnbarReport;

            // These values are replaced by GetReportDatePeriod at the end of the constructor,
            // which writes the fields through out parameters without change notification.
            fromDate = DateTime.Now;
            toDate = DateTime.Now;
            _selectedAnbar = PublicFunctions.GetDefaultAnbar();

            // When the GetDaryaftAmani setting is off, the type with ID 8 is left out of the
            // choices.
            if (ConfigHelper.GetDaryaftAmani())
                noeSanadAnbarList = ForooshgahContext.NoeSanadAnbar.ToList();
            else
                noeSanadAnbarList = ForooshgahContext.NoeSanadAnbar.Where(x => x.ID != 8).ToList();
            // Defaults to the type with ID 2. If the list has none, the selection stays null and
            // searches return nothing until the user picks one; more than one with that ID makes
            // SingleOrDefault throw.
            _selectedNoeSanadAnbar = NoeSanadAnbarList.Where(x => x.ID == 2).SingleOrDefault();

            // Subscribes to a static event, so each fiscal-period change reaches this instance
            // through SelectDoreMaliAction.
            MainWindowViewModel.DoreMaliSelected += SelectDoreMaliAction;
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);

        }

        /// <summary>
        /// Refreshes FromDate and ToDate from the new period and raises their notifications by
        /// hand, because their setters do not, then reruns the search.
        /// </summary>
        private void SelectDoreMaliAction(DorehMali obj)
        {
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            RaisePropertyChanged(() => FromDate);
            RaisePropertyChanged(() => ToDate);
            SearchAsnadAnbarAction(null);
        }

        public List<AsnadAnbarReport> AsnadAnbarReportList
        {
            get
            {
                return _AsnadAnbarReportList;
            }
            set
            {
                // Set notifies only when the list reference changes. The search therefore raises
                // the notification explicitly after the worker replaces the backing field.
                Set(ref _AsnadAnbarReportList, value);
            }
        }

        private DateTime fromDate;
        public DateTime FromDate
        {
            get
            {
                return fromDate;
            }
            set
            {
                // Assigns without change notification; code that changes the date from the view
                // model must raise it itself, as SelectDoreMaliAction does.
                fromDate = value;
            }
        }

        private DateTime toDate;
        public DateTime ToDate
        {
            get
            {
                return toDate;
            }
            set
            {
                toDate = value;
            }
        }

        public List<Anbar> AnbarList
        {
            get
            {
                // Built anew on each read, so the binding gets whatever list PublicFunctions
                // returns at that moment.
                return PublicFunctions.GetAllowedAnbars();
            }
        }

        private Anbar _selectedAnbar;
        public Anbar SelectedAnbar
        {
            get
            {
                return _selectedAnbar;
            }
            set
            {
                Set(ref _selectedAnbar, value);
            }
        }

        public bool IsChandAnbareh
        {
            get { return ConfigHelper.GetChandAnbareh(); }
        }

        private bool _isBusy;
        private string _busyContent;

        public string KalaName { get; set; }

        public FrooshgahRelayCommand SearchCommand { get; set; }
        /// <summary>
        /// Shows the busy indicator and clears the list via Set so the grid empties at once. It
        /// then awaits the query on the thread pool and, after the await, raises the list
        /// notification so the view rebinds to the list the worker stored.
        /// </summary>
        private async void SearchAsnadAnbarAction(object obj = null)
        {
            BusyContent = "در حال پردازش اطلاعات";
            IsBusy = true;
            AsnadAnbarReportList = new List<AsnadAnbarReport>();
            await Task.Run(() => SearchAsnadAnbarReportAsync());
            RaisePropertyChanged("AsnadAnbarReportList");
            IsBusy = false;
        }
        private void SearchAsnadAnbarReportAsync(object obj = null)
        {
            // Only the ID is copied into a fresh NoeSanadAnbar, so the query receives a separate
            // object rather than the bound selection.
            var noeSanadAnbar = new NoeSanadAnbar();
            // With no type chosen, the list keeps the empty value set by the caller.
            if (SelectedNoeSanadAnbar == null)
                return;

            noeSanadAnbar.ID = SelectedNoeSanadAnbar.ID;


            // The current fiscal period comes from the user's settings; when none matches, minDate
            // is null and FromDate is not clamped.
            var dorehMali = ForooshgahContext.DorehMali.FirstOrDefault(d => d.ID ==
                                                                                    ForooshgahContext.DorehMaliUserSettings.DorehMaliJari);
            var minDate = dorehMali?.TarikhShoro;

            // Example: if the period starts on the first of a month and FromDate is ten days
            // earlier, FromDate becomes the period start, so the query never reaches into an
            // earlier period. No change notification is raised for it.
            if (minDate.HasValue && FromDate < minDate.Value)
                FromDate = minDate.Value;

            // A null text becomes "" so the query always receives a string.
            if (string.IsNullOrEmpty(KalaName))
                KalaName = "";

            // For the branch argument, a fixed App.ShobehJari wins; otherwise the selected
            // branch's ID is used, or -1 when none is selected. Anbar likewise uses -1 for no
            // selection. The result is written to the backing field, bypassing Set, because this
            // runs off the UI thread.
            _AsnadAnbarReportList = ForooshgahContext.AsnadAnbarReport(
                FromDate, ToDate, noeSanadAnbar, SelectedAnbar == null ? -1 : SelectedAnbar.ID, KalaName, App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1);
        }

        /// <summary>
        /// Deletes any earlier .tmp copy in FactorService.ReportFolder, reads the embedded
        /// template, renders it and writes the rendered bytes to that file before returning them.
        /// File.Delete does nothing when the file is absent. A missing resource yields a null
        /// stream, so the read throws and the caller's catch handles it.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!Directory.Exists(FactorService.ReportFolder))
                Directory.CreateDirectory(FactorService.ReportFolder);

            var tempReport = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] buffer = null;
            File.Delete(tempReport);

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
            }

            var report = new StiReport();

            report.Load(buffer);
            // The template's SQL sources are bound to the app's connection string under the name
            // "Connection" before compiling.
            report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();

            buffer = report.SaveToByteArray();
           
            File.WriteAllBytes(tempReport, buffer);
            return buffer;
        }
        public FrooshgahRelayCommand PrintCommand { get; set; }
        /// <summary>
        /// Every step runs inside one try, so a failure anywhere, including loading the template or
        /// reading PrintSettings, ends in the error message and log entry below.
        /// </summary>
        public void PrintAsnadAnbarReportAction(object obj)
        {
            try
            {
                var dorehMali = ForooshgahContext.DorehMali.FirstOrDefault(d => d.ID ==
                                                                                   ForooshgahContext.DorehMaliUserSettings.DorehMaliJari);
                DateTime? startDorehMali = null;
                DateTime? endDorehMali = null;

                if (dorehMali != null)
                {
                    startDorehMali = dorehMali.TarikhShoro;
                    endDorehMali = dorehMali.TarikhPayan;
                }
                // The rendered bytes are loaded again as the base of the printable report. The
                // connection is added a second time because the new StiReport starts without it.
                byte[] buffer = GetFactorReportTemp(reportName);
                var report = new StiReport();

                report.Load(buffer);
                report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));

                // The in-memory results are registered under the DataTable's name,
                // "AsnadAnbarReportListDataSource", which the template's data source must match.
                var dataTable = ConvertListToDataTable(AsnadAnbarReportList);
                report.RegData(dataTable);
                report.Compile();
                // Variables are set after Compile because the indexer writes to the compiled
                // report's variables.
                report["AzTarikh"] = FromDate.ToString("d", CultureInfo.InvariantCulture);
                report["TaTarikh"] = ToDate.ToString("d", CultureInfo.InvariantCulture);
                report["AzTarikhPersion"] = new Arash.PersianDate(FromDate).ToDateString();
                report["TaTarikhPersion"] = new Arash.PersianDate(ToDate).ToDateString();
                report["DorehMaliJariId"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;
                report["AnbarId"] = SelectedAnbar == null ? -1 : SelectedAnbar.ID;
                report["AnbarOnvan"] = (SelectedAnbar == null ? "همه موارد" : SelectedAnbar.Onvan);
                report["TarikhShamsi"] = new Arash.PersianDate(DateTime.Now).ToDateString();
                // When no current fiscal period is found, both period variables are empty strings.
                report["ShoroDorehMali"] = startDorehMali.HasValue ? startDorehMali.Value.ToString("d", CultureInfo.InvariantCulture) : "";
                report["PayanDorehMali"] = endDorehMali.HasValue ? endDorehMali.Value.ToString("d", CultureInfo.InvariantCulture) : "";
                // The title gets an extra trailing word only for type ID 2; other types use their
                // Onvan alone. A null selection throws here and is caught below.
                if (SelectedNoeSanadAnbar.ID == 2)
                {
                    report["ReportType"] = "گزارش اسناد " + SelectedNoeSanadAnbar.Onvan + " انبار";
                }
                else {
                    report["ReportType"] = "گزارش اسناد " + SelectedNoeSanadAnbar.Onvan;
                }
                

                // With several rows, KalaName is the typed filter text, or empty when null. With
                // exactly one row it is that row's OnvanKala. With no rows the variable is left at
                // the template's value.
                if (AsnadAnbarReportList.Count > 1)
                {
                    if (KalaName != null)
                    {
                        report["KalaName"] = KalaName;
                    }
                    else
                    {
                        report["KalaName"] = string.Empty;
                    }
                    
                }else if(AsnadAnbarReportList.Count == 1)
                {
                    report["KalaName"] = AsnadAnbarReportList[0].OnvanKala;
                }
                PrintSettings userSettings;
                // The session is opened only to read the saved PrintSettings and is disposed right
                // after.
                using (var sessionHandler = new SessionHandler(false, false, false, false, false))
                {
                    userSettings = sessionHandler.Session.GetUserSettings<PrintSettings>();
                }
                // In preview mode the Stimulsoft WPF viewer opens modally over the main window.
                // Otherwise the report is rendered and passed to the app's print dialog with the
                // saved printer and copy count.
                if (userSettings.PrintPriviewReportActive)
                {
                    report.ShowWithWpf(System.Windows.Application.Current.MainWindow, true);
                }
                else
                {
                    report.Render();

                    StiOptions.Viewer.Windows.ShowOpenButton = false;
                    // Hooking Printing on the compiled report routes a print started from the
                    // Stimulsoft viewer through CompiledReport_Printing.
                    report.CompiledReport.Printing += CompiledReport_Printing;
                    this.ReportPrinter = userSettings.ReportPrinter;
                    this.ReportCount = (short)userSettings.TedadPrintReport;
                    var service = new WindowDialogService();
                    var printViewModel = new PrintViewModel(report, this.ReportPrinter, this.ReportCount, null, null);
                    service.ShowDialog("چاپ", printViewModel, false, false, true,
                        ResizeMode.CanResizeWithGrip, System.Windows.WindowState.Normal);
                    System.Windows.Application.Current.MainWindow.Focus();
                }
                
            }
            catch (Exception ex)
            {
                // The handler's own window is switched off for this call only, so the user sees
                // just the message shown next; it is then turned back on for other callers.
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = false;
                Commons.Foundation.ExceptionHandler.Handle(ex);
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_KardexTedadiKalaViewModel),
                    MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Columns are added by name only, so each is a string column and the values are stored as
        /// text. The object array order must match the column order. An empty list gives the five
        /// columns and no rows.
        /// </summary>
        private static DataTable ConvertListToDataTable(List<AsnadAnbarReport> list)
        {
            var dt = new DataTable("AsnadAnbarReportListDataSource");

            dt.Columns.Add("CodeKala");
            dt.Columns.Add("OnvanKala");
            dt.Columns.Add("Meghdar");
            dt.Columns.Add("ShomarehSanad");
            dt.Columns.Add("TarikhShamsi");

            foreach (var o in list)
            {
                dt.Rows.Add(new object[] { o.CodeKala, o.OnvanKala, o.Meghdar,o.ShomarehSanad,o.TarikhShamsi });
            }

            return dt;
        }

        private short ReportCount { get; set; }
        private string ReportPrinter { get; set; }

        /// <summary>
        /// On the sending report, clears the copy count and printer name and sets the dialog result
        /// to Abort. It then opens the app's print dialog with the saved printer and count, and
        /// closes the first open Stimulsoft WPF viewer window it finds.
        /// </summary>
        private void CompiledReport_Printing(object sender, EventArgs e)
        {
            var report = sender as StiReport;

            report.PrinterSettings.Copies = 0;
            report.PrinterSettings.PrinterName = "";
            report.PrinterSettings.PrintDialogResult = DialogResult.Abort;

            var service = new WindowDialogService();
            var printViewModel = new PrintViewModel(report, this.ReportPrinter, this.ReportCount, null, null);
            service.ShowDialog("چاپ", printViewModel, false, false, true,
                ResizeMode.CanResizeWithGrip, System.Windows.WindowState.Normal);
            foreach (Window c in System.Windows.Application.Current.Windows)
            {
                if (c.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    c.Close();
                    break;
                }
            }
        }
        /// <summary>
        /// The busy indicator follows the search; it is cleared only after the list notification
        /// has been raised.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                Set(ref _isBusy, value);
            }
        }

        public string BusyContent
        {
            get { return _busyContent; }
            set
            {
                Set(ref _busyContent, value);
            }
        }

        private List<NoeSanadAnbar> noeSanadAnbarList;
        public List<NoeSanadAnbar> NoeSanadAnbarList
        {
            get
            {
                return noeSanadAnbarList;
            }
            set
            {
                Set(ref noeSanadAnbarList, value);
            }
        }

        private NoeSanadAnbar _selectedNoeSanadAnbar;
        public NoeSanadAnbar SelectedNoeSanadAnbar
        {
            get
            {
                return _selectedNoeSanadAnbar;
            }
            set
            {
                Set(ref _selectedNoeSanadAnbar, value);
            }
        }

        /// <summary>
        /// Read only as the branch fallback in the query when App.ShobehJari is -1; changing it
        /// does not rerun the search here.
        /// </summary>
        private VahedSenfi selectedShobeh;
        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set
            {
                Set(ref selectedShobeh, value);
            }
        }
    }
}
