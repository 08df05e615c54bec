/*
 * Builds a list of creditors for a date range and prints it through a Stimulsoft report. A search
 * runs on a background thread and pulls per-party turnover summaries for the active or selected
 * branch. It keeps only parties whose closing balance is negative and publishes them as positive
 * amounts in Bestankaran. Printing first renders the embedded template to bytes and a temp file,
 * then reloads those bytes, feeds the current Bestankaran list in as a data table and sets the
 * date variables. Depending on the user's print settings, the report is either previewed in the
 * WPF viewer or handed to the app's print dialog, whose Printing hook also reroutes printing to
 * that dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

using Arash;

using Commons.Foundation;

using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;

using Mercury.Framework;

using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;

namespace Forooshgah.ViewModel.Report
{
    /// <summary>
    /// مدل نما جدول لیست بستانکاران
    /// </summary>
    public class BestankaranListReprotViewModel : ViewModel
    {
        /// <summary>
        /// نام منبع گزارش
        /// </summary>
        private string ReportName = "Forooshgah.Reports.BestankaranListReport.mrt";

        /// <summary>
        /// Replaced as a whole by each search rather than edited in place; it stays null until the
        /// first search assigns it.
        /// </summary>
        private ObservableCollection<BestankarModel> bestankaran;

        /// <summary>
        /// فهرست بستانکاران
        /// </summary>
        public ObservableCollection<BestankarModel> Bestankaran
        {
            get { return bestankaran; }
            set
            { 
                Set(ref bestankaran, value); 
            }
        }

        /// <summary>
        /// فهرست طرف حسابهای بیرونی
        /// </summary>
        public List<TarafHesabBirooni> TarafHesabList => ForooshgahContext.TarafHesabBirooniGheyrMotefaregheh.ToList();

        /// <summary>
        /// طرف حساب بیرونی انتخاب شده
        /// </summary>
        private TarafHesabBirooni _selectedTarafHesabBirooni;

        public TarafHesabBirooni SelectedTarafHesabBirooni
        {
            get => _selectedTarafHesabBirooni;
            set => Set(ref _selectedTarafHesabBirooni, value);
        }

        /// <summary>
        /// تاریخ شروع
        /// </summary>
        private DateTime fromDate;
        public DateTime FromDate
        {
            get { return fromDate; }
            set { fromDate = value; }
        }

        /// <summary>
        /// تاریخ پایان
        /// </summary>
        private DateTime toDate;
        public DateTime ToDate
        {
            get { return toDate; }
            set { toDate = value; }
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        private string _busyContent;

        public string BusyContent
        {
            get => _busyContent;
            set => Set(ref _busyContent, value);
        }

        /// <summary>
        /// دستور جستجو
        /// </summary>
        public FrooshgahRelayCommand SearchCommand { get; set; }

        /// <summary>
        /// ارائه فهرست بستانکاران
        /// </summary>
        private async void PeresentBestankar(int tarafHesabId = 0)
        {
            BusyContent = "در حال پردازش اطلاعات";
            IsBusy = true;
            // The query and filtering run on a thread-pool thread while the busy indicator shows;
            // IsBusy is cleared only after that work has completed.
            await Task.Run(() => SearchAsync(tarafHesabId));
            IsBusy = false;
        }


        /// <summary>
        /// جستجوی اطلاعات بستانکاران
        /// </summary>
        private void SearchAsync(int tarafHesabId = 0)
        {
            ObservableCollection<BestankarModel> bestankaranTemp = new ObservableCollection<BestankarModel>();
            List<KholasehMoroorGardeshMaliTarafHesab> bestankarList;

            //همه طرف حسابها
            if (tarafHesabId == 0)
            {
                // Branch id: the app's current branch wins unless it is -1, then the selected
                // branch, else -1. Example: ShobehJari -1 and SelectedShobeh with ID 5 gives 5;
                // ShobehJari 3 gives 3 whatever is selected.
                bestankarList = ForooshgahContext.KholasehMoroorGardeshMaliTarafHesab(FromDate, ToDate, App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1).ToList();
            }
            //طرف حساب انتخاب شده
            else
            {
                // A single-party lookup returns one summary, wrapped in a list so the same loop
                // below handles both cases; a null result is skipped there.
                bestankarList = new List<KholasehMoroorGardeshMaliTarafHesab>()
                {
                    ForooshgahContext.KholasehMoroorGardeshMaliTarafHesabEntekhabShodeh(FromDate, ToDate, tarafHesabId, App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1)
                };
            }

            foreach (var bestankar in bestankarList)
            {
                // Only a negative closing balance marks the party as a creditor; zero and positive
                // balances are dropped.
                if (bestankar != null && bestankar.MandehTajamoeiPayanDoreh < 0)
                {
                    BestankarModel bestankarModel = new BestankarModel();
                    // Stored as a magnitude, e.g. a closing balance of -1500 becomes 1500.
                    bestankarModel.MondehtajamoiePayanDoreh = Math.Abs(bestankar.MandehTajamoeiPayanDoreh);
                    bestankarModel.Onvan = bestankar.OnvanTarafHesab;
                    bestankaranTemp.Add(bestankarModel);
                }
            }
            // The collection is filled completely off-thread and assigned once, so the bound
            // property changes a single time per search.
            Bestankaran = bestankaranTemp;
        }

        /// <summary>
        /// دستور چاپ
        /// </summary>
        public FrooshgahRelayCommand PrintCommand { get; set; }

        /// <summary>
        /// سازنده پیش‌فرض نمای مدل لیست بستانکاران
        /// </summary>
        public BestankaranListReprotViewModel()
        {
            PrintCommand = new FrooshgahRelayCommand(PrintAction);
            // Sets the global help index to the creditor-list topic whenever this view model is
            // created.
            HelpIndexing.Index = HelpIndedx.ListBestankaran;
            SearchCommand = new FrooshgahRelayCommand(SearchOnMoroorGardeshMaliTarafHesabAction);
            fromDate = DateTime.Now;
            toDate = DateTime.Now;
            // The out call must assign both fields, so the report period comes from it and the
            // DateTime.Now values above are overwritten.
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
        }

        private void SearchOnMoroorGardeshMaliTarafHesabAction(object obj = null)
        {
            // A null parameter yields id 0, which SearchAsync treats as all parties; otherwise the
            // passed party's ID limits the search to that one party.
            PeresentBestankar(((TarafHesab)obj)?.ID ?? 0);
        }

        /// <summary>
        /// ساخت فایل موقت گزارش
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            // The folder must exist before File.Delete and File.WriteAllBytes below, since both
            // fail on a missing directory.
            if (!Directory.Exists(FactorService.ReportFolder))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }

            // The temp name is the resource name with .mrt swapped for .tmp, e.g.
            // Forooshgah.Reports.BestankaranListReport.tmp inside ReportFolder.
            string reportFilepath = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] reportBytes = null;
            // Any earlier temp file is removed first; File.Delete does nothing when the file
            // itself is absent.
            File.Delete(reportFilepath);

            // The template is read from the assembly's embedded resources by its full manifest
            // name, so reportName has to match that name exactly.
            using (Stream reportStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                reportBytes = new byte[reportStream.Length];
                reportStream.Read(reportBytes, 0, reportBytes.Length);
            }

            StiReport report = new StiReport();
            report.Load(reportBytes);

            // The template is compiled and rendered against the app database registered under the
            // name Connection; the rendered result, not the raw template, is what gets saved and
            // returned.
            report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();

            // Callers receive these rendered bytes, and the same bytes are written to the temp
            // file.
            reportBytes = report.SaveToByteArray();
            File.WriteAllBytes(reportFilepath, reportBytes);

            return reportBytes;
        }

        /// <summary>
        /// تبدیل لیست به جدول داده‌ای
        /// </summary>
        private static DataTable ConvertListToDataTable(ObservableCollection<BestankarModel> list)
        {
            // New table.
            DataTable table = new DataTable("ListBestankaran");

            // Get max columns.
            PropertyInfo[] values = list.GetType().GetProperties();
            // Column count follows the public properties found by reflection on the passed
            // object's type, named column1, column2 and so on; each row then fills columns by
            // position, title first and balance second.
            for (int i = 0; i < values.Count(); i++)
                table.Columns.Add(string.Format("column{0}", i + 1));

            // Add rows.
            foreach (var bestankar in list)
                table.Rows.Add(bestankar.Onvan, bestankar.MondehtajamoiePayanDoreh);

            return table;
        }

        /// <summary>
        /// پرینتر گزارش
        /// </summary>
        private string reportPrinter;
        public string ReportPrinter
        {
            get => reportPrinter;
            set
            {
                reportPrinter = value;
            }
        }

        /// <summary>
        /// تعداد کپی پرینت گزارش
        /// </summary>
        private short reportCount;
        public short ReportCount
        {
            get => reportCount;
            set
            {
                reportCount = value;
            }
        }

        /// <summary>
        /// Branch used for searching only when App.ShobehJari is -1.
        /// </summary>
        private VahedSenfi selectedShobeh;
        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set { Set(ref selectedShobeh, value); }
        }

        /// <summary>
        /// داشتن دسترسی در نما مدل
        /// </summary>
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.BestankaranListReport);

        private void PrintAction(object obj)
        {
            try
            {
                // The rendered bytes are loaded into a fresh report that gets its own connection
                // and compile step before data is registered. If no search has run yet,
                // Bestankaran is null, the data-table conversion throws and the catch below
                // reports it.
                byte[] reportBytes = GetFactorReportTemp(ReportName);
                StiReport report = new StiReport();
                report.Load(reportBytes);

                //افزودن پایگاه داده به گزارش
                report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                //ترکیب گزارش
                report.Compile();
                //ثبت داده‌ها در گزارش
                report.RegData(ConvertListToDataTable(Bestankaran));
                //مقدار دهی متغیرهای گزارش
                report.Dictionary.Variables["AzTarikhPersian"].Value = new PersianDate(FromDate).ToDateString();
                // Variables are set after Compile; each date is passed as a Persian calendar
                // string, the print date being the current moment.
                report.Dictionary.Variables["TaTarikhPersian"].Value = new PersianDate(ToDate).ToDateString();
                report.Dictionary.Variables["TarikhShamsi"].Value = new PersianDate(DateTime.Now).ToDateString();
                // The report indexer receives the app-wide App.RialToToman setting under the name
                // RialToman.
                report["RialToman"] = App.RialToToman;
                PrintSettings tempPrintSettings;
                // The session handler is disposed right after reading the user's PrintSettings;
                // only that snapshot is used afterwards.
                using (var sessionHandler = new SessionHandler())
                {
                    tempPrintSettings = sessionHandler.Session.GetUserSettings<PrintSettings>();
                }
                if (tempPrintSettings.PrintPriviewReportActive)
                {
                    // Preview opens the Stimulsoft WPF viewer over the main window as a modal; the
                    // Printing handler is attached only in the other branch.
                    report.ShowWithWpf(Application.Current.MainWindow, true);
                }

                else
                {
                    report.Render();
                    // StiOptions is static, so hiding the open button applies to every Stimulsoft
                    // viewer shown afterwards, not only this report.
                    Stimulsoft.Report.StiOptions.Viewer.Windows.ShowOpenButton = false;
                    // Hooking Printing on the compiled report sends any print started from it
                    // through CompiledReport_Printing.
                    report.CompiledReport.Printing += CompiledReport_Printing;
                    // Kept in properties because CompiledReport_Printing reads them later to build
                    // its own print dialog.
                    ReportPrinter = tempPrintSettings.ReportPrinter;
                    ReportCount = (short)tempPrintSettings.TedadPrintReport;

                    //  نمایش صفحه پرینت گزارش
                    WindowDialogService dialogService = new WindowDialogService();
                    PrintViewModel vmodel = new PrintViewModel(report, ReportPrinter, ReportCount);
                    // Opens the app's print dialog with the rendered report, saved printer and
                    // copy count, then moves focus back to the main window.
                    dialogService.ShowDialog("چاپ", vmodel);
                    Application.Current.MainWindow.Focus();
                }
            }
            catch (Exception ex)
            {
                // The exception window is switched off only around Handle, so the error is
                // processed without that window, and switched back on before the app's own message
                // asking the user to check the printer connection.
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = false;
                Commons.Foundation.ExceptionHandler.Handle(ex);
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }
        }

        private void CompiledReport_Printing(object sender, EventArgs e)
        {
            StiReport report = sender as StiReport;
            // The report's own printer settings are blanked first: zero copies, an empty printer
            // name and an Abort dialog result.
            report.PrinterSettings.Copies = 0;
            report.PrinterSettings.PrinterName = "";
            report.PrinterSettings.PrintDialogResult = System.Windows.Forms.DialogResult.Abort;

            //  نمایش صفحه پرینت گزارش
            WindowDialogService dialogService = new WindowDialogService();
            // Same dialog as the non-preview path, using the printer and copy count that
            // PrintAction stored.
            PrintViewModel vmodel = new PrintViewModel(report, ReportPrinter, ReportCount);
            dialogService.ShowDialog("چاپ", vmodel);

            //  بستن صفحه پرینت
            foreach (Window window in Application.Current.Windows)
            {
                // The viewer window is matched by its full type name string, and only the first
                // match is closed.
                if (window.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    window.Close();
                    break;
                }
            }
        }
    }
}
