/*
 * Lists the goods that had a positive net purchase in a warehouse during a date range but no
 * positive net sale, and prints that list through a Stimulsoft report. A search runs on
 * construction, when the fiscal period changes and on SearchCommand; it runs the queries on a
 * worker thread and stores the goods in ResultList. PrintCommand renders an embedded report
 * template, feeds it ResultList as a DataTable plus date, warehouse and fiscal-period variables,
 * then either previews it or opens a print dialog. The Printing handler replaces the viewer's own
 * printing with that same dialog, using the printer and copy count saved just before.
 */
using Arash;
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using Mercury.Framework;
using Stimulsoft.Report;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Reflection;


namespace Forooshgah.ViewModel.Report
{
    /// <summary>
    /// Backs the unsold-goods report screen. FromDate, ToDate, SelectedAnbar and KalaExpression are
    /// the search inputs, and ResultList is the output shared by the search and print paths.
    /// </summary>
    class ForooshNarafteHaReportViewModel : ViewModel
    {
        /// <summary>
        /// The screen is available only to users who hold the ForooshNarafteha permission.
        /// </summary>
        public override bool HasPermission
        {
            get
            {
                return PermissionHandler.HasPermission(Permissions.ForooshNarafteha);
            }
        }
        /// <summary>
        /// Names both the manifest resource holding the report template and the base of the temp
        /// file written in GetFactorReportTemp.
        /// </summary>
        private string reportName = "Forooshgah.Reports.ForooshNarafteHaListReport.mrt";
        /// <summary>
        /// Wires the commands, takes the default report dates and warehouse, and subscribes to
        /// fiscal-period changes. The first search runs at once, so the screen opens already
        /// filled.
        /// </summary>
        public ForooshNarafteHaReportViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(SearchForooshNarafteHaReportAction);
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            MainWindowViewModel.DoreMaliSelected += new Action<DorehMali>((doreMali) => SelectDoreMaliAction(doreMali));
            _selectedAnbar = PublicFunctions.GetDefaultAnbar();
            PrintCommand = new FrooshgahRelayCommand(PrintForooshNarafteHaAction);
            SearchForooshNarafteHaReportAction();
        }

        /// <summary>
        /// When another fiscal period is picked, the dates are reloaded, the bound date fields are
        /// notified, and the search reruns.
        /// </summary>
        private void SelectDoreMaliAction(DorehMali doreMali)
        {
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            RaisePropertyChanged(() => FromDate);
            RaisePropertyChanged(() => ToDate);
            SearchForooshNarafteHaReportAction();
        }

        private DateTime fromDate;
        public DateTime FromDate
        {
            get { return fromDate; }
            set { Set(ref fromDate, value); }
        }
        private DateTime toDate;
        public DateTime ToDate
        {
            get { return toDate; }
            set { Set(ref toDate, value); }
        }
        /// <summary>
        /// Holds the goods found by the last search. The print path turns it into the report's data
        /// source.
        /// </summary>
        private List<Kala> _resultList;
        public List<Kala> ResultList
        {
            get { return _resultList; }
            set { Set(ref _resultList, value); }
        }
        /// <summary>
        /// Built again on each read from the warehouses the user may access.
        /// </summary>
        public List<Anbar> AnbarList
        {
            get
            {
                return PublicFunctions.GetAllowedAnbars();
            }
        }


        private Anbar _selectedAnbar;

        public Anbar SelectedAnbar
        {
            get { return _selectedAnbar; }
            set { Set(ref _selectedAnbar, value); }
        }
        public bool IsChandAnbareh
        {
            get
            {
                return ConfigHelper.GetChandAnbareh();
            }
        }
        /// <summary>
        /// A filter text matched against a good's code or title. Null or empty means no filtering.
        /// </summary>
        public string KalaExpression { get; set; }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }
        private string _busyContent;
        public string BusyContent
        {
            get { return _busyContent; }
            set { Set(ref _busyContent, value); }
        }
        public FrooshgahRelayCommand SearchCommand { get; set; }
        /// <summary>
        /// Shows the busy indicator while the queries run on the thread pool. Any exception goes to
        /// ExceptionHandler, and the finally block always clears IsBusy.
        /// </summary>
        private async void SearchForooshNarafteHaReportAction(object obj = null)
        {
            BusyContent = "در حال پردازش اطلاعات";
            IsBusy = true;
            // Clears the old results first, so an early return or a failure leaves an empty list
            // rather than stale rows.
            ResultList = new List<Kala>();
            try
            {
                await System.Threading.Tasks.Task.Run(() => SearchForooshNarafteHaReportAsync());
                // Notifies the binding explicitly, because ResultList was assigned on the worker
                // thread.
                RaisePropertyChanged(() => ResultList);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Builds two sets of good IDs for the selected warehouse and period, ignoring cancelled
        /// documents. One set holds goods with positive net purchases (Kharid minus
        /// KharidAzBargashtAzForoosh). The other holds goods with positive net sales (Foroosh minus
        /// BargashtAzForoosh). The result is the first set minus the second, narrowed by
        /// KalaExpression.
        /// </summary>
        private void SearchForooshNarafteHaReportAsync(object obj = null)
        {
            // Moves the end date to 23:59:59, so documents dated on the last day fall inside the
            // range.
            ToDate = new DateTime(ToDate.Year, ToDate.Month, ToDate.Day, 23, 59, 59);
            // With no warehouse selected the search stops here, and ResultList stays as the empty
            // list set by the caller.
            if (_selectedAnbar == null) return;

            // Total quantity sold per good in the range, one row per good ID.
            var queryFactorForooshList =
                     (from radif in ForooshgahContext.RadifSanadKala
                      where radif.Kala != null &&
                      radif.Sanad.Tarikh >= FromDate &&
                      radif.Sanad.Tarikh <= ToDate &&
                      (radif.Sanad as SanadKala).AnbarID == _selectedAnbar.ID
                      && radif.Sanad.TarikhEbtal == null
                      && radif.Sanad.NoeSanad == NoeSanad.Foroosh
                      group radif by radif.Kala.ID
                          into g
                          select new
                          {
                              // Every row in the group shares the same good ID, so the first one
                              // equals the group key.
                              ID = g.Select(s => s.Kala.ID).FirstOrDefault(),
                              MeghdarForoosh = g.Sum(r => r.Meghdar)
                          }).ToList();

            // Total quantity returned from sales per good, grouped the same way so it can be
            // matched by ID.
            var queryBargashtAzForooshList =
                     (from radif in ForooshgahContext.RadifSanadKala
                      where radif.Kala != null &&
                      radif.Sanad.Tarikh >= FromDate &&
                      radif.Sanad.Tarikh <= ToDate &&
                      (radif.Sanad as SanadKala).AnbarID == _selectedAnbar.ID
                      && radif.Sanad.TarikhEbtal == null
                      && radif.Sanad.NoeSanad == NoeSanad.BargashtAzForoosh
                      group radif by radif.Kala.ID
                          into g
                          select new
                          {
                              ID = g.Select(s => s.Kala.ID).FirstOrDefault(),
                              MeghdarBargashtAzForoosh = g.Sum(r => r.Meghdar)
                          }).ToList();

            // Collects the IDs of goods whose net sold quantity is above zero.
            List<int> queryBargashtAzForooshIDs = new List<int>();
            foreach (var queryFactorForoosh in queryFactorForooshList)
            {
                var meghdar = queryFactorForoosh.MeghdarForoosh;
                // A good has at most one returns row because of the grouping, so the loop
                // subtracts at most once. Without a match, the full sold quantity stands.
                foreach (var queryBargashtAzForoosh in queryBargashtAzForooshList.Where(queryBargashtAzForoosh => queryFactorForoosh.ID == queryBargashtAzForoosh.ID))
                {
                    meghdar = queryFactorForoosh.MeghdarForoosh - queryBargashtAzForoosh.MeghdarBargashtAzForoosh;
                    break;
                }

                // Example: 10 sold and 10 returned gives 0, so the good does not count as sold and
                // can still appear in the report. 10 sold and 4 returned gives 6, so it counts as
                // sold.
                if (meghdar > 0)
                    queryBargashtAzForooshIDs.Add(queryFactorForoosh.ID);
            }
           
            // Null becomes an empty string, which every Contains call below matches, so no goods
            // are filtered out.
            if (String.IsNullOrEmpty(KalaExpression))
                KalaExpression = "";
            // Total purchased quantity per good in the range, from Kharid documents only.
            var queryNarafteKalaIds =
                      (from radif in ForooshgahContext.RadifSanadKala
                       where radif.Kala != null &&
                       radif.Sanad.Tarikh >= FromDate &&
                       radif.Sanad.Tarikh <= ToDate &&
                     (radif.Sanad as SanadKala).AnbarID == _selectedAnbar.ID
                     && radif.Sanad.TarikhEbtal == null
                       && radif.Sanad.NoeSanad == NoeSanad.Kharid
                       group radif by radif.Kala.ID
                           into g
                           select new
                           {
                               ID = g.Select(s => s.Kala.ID).FirstOrDefault(),
                               MeghdarKharid = g.Sum(r => r.Meghdar)
                           }
                             ).ToList();

            // Per-good quantity from KharidAzBargashtAzForoosh documents, subtracted from the
            // purchases below.
            var queryNarafteBargashtAzForooshKalaIds =
                      (from radif in ForooshgahContext.RadifSanadKala
                       where radif.Kala != null &&
                       radif.Sanad.Tarikh >= FromDate &&
                       radif.Sanad.Tarikh <= ToDate &&
                     (radif.Sanad as SanadKala).AnbarID == _selectedAnbar.ID
                     && radif.Sanad.TarikhEbtal == null
                       && radif.Sanad.NoeSanad == NoeSanad.KharidAzBargashtAzForoosh
                       group radif by radif.Kala.ID
                           into g
                           select new
                           {
                               ID = g.Select(s => s.Kala.ID).FirstOrDefault(),
                               MeghdarBargashtAzForoosh = g.Sum(r => r.Meghdar)
                           }
                             ).ToList();


            // Collects the IDs of goods whose net purchase in the range is above zero, for example
            // 8 bought less 3 gives 5.
            List<int> queryFactorKharidKalaIds = new List<int>();
            foreach (var queryFactorKharid in queryNarafteKalaIds)
            {
                var meghdar = queryFactorKharid.MeghdarKharid;
                foreach (var queryBargashtAzForoosh in queryNarafteBargashtAzForooshKalaIds.Where(queryBargashtAzForoosh => queryFactorKharid.ID == queryBargashtAzForoosh.ID))
                {
                    meghdar = queryFactorKharid.MeghdarKharid - queryBargashtAzForoosh.MeghdarBargashtAzForoosh;
                    break;
                }

                if (meghdar > 0)
                    queryFactorKharidKalaIds.Add(queryFactorKharid.ID);
            }
            // Purchased-but-not-sold: a good with a net purchase of 5 and a net sale of 0 stays in
            // the list, while one with any positive net sale is removed.
            var forooshNarafteKalaIDs
                = queryFactorKharidKalaIds.Except(queryBargashtAzForooshIDs).ToList();


            // Loads the full good records for the remaining IDs and keeps those whose code or
            // title contains the filter text.
            ResultList = ForooshgahContext.Kala.Where(kala => forooshNarafteKalaIDs.Contains(kala.ID) && (kala.Code.ToString().Contains(KalaExpression) || kala.Onvan.Contains(KalaExpression))).ToList();

        }

        /// <summary>
        /// Renders the embedded template once against the database connection and returns the
        /// rendered report as bytes. A copy is also written to a .tmp file in the report folder.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!Directory.Exists(FactorService.ReportFolder))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }
            // Example: "Forooshgah.Reports.ForooshNarafteHaListReport.mrt" becomes
            // "Forooshgah.Reports.ForooshNarafteHaListReport.tmp" inside
            // FactorService.ReportFolder.
            string tempReportFileName = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] reportData = null;
            // Removes any earlier temp copy before it is written again. File.Delete does not throw
            // when the file is absent.
            File.Delete(tempReportFileName);

            // The report name must match the manifest resource name exactly, or no stream is
            // returned.
            using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                reportData = new byte[stream.Length];
                stream.Read(reportData, 0, reportData.Length);
            }

            var report = new StiReport();



            report.Load(reportData);

            // Adds the SQL connection under the name "Connection" before compiling, so the
            // template's data sources can resolve.
            report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();
            reportData = report.SaveToByteArray();
            File.WriteAllBytes(tempReportFileName, reportData);
            return reportData;
        }

        public FrooshgahRelayCommand PrintCommand { get; set; }

        /// <summary>
        /// Loads the rendered template into a fresh report and registers ResultList as data. After
        /// compiling it sets the date, warehouse and fiscal-period variables, then previews or
        /// prints depending on the user's print settings. A failure is logged and reported with a
        /// printer-check message instead of the usual exception window.
        /// </summary>
        public void PrintForooshNarafteHaAction(object obj)
        {
            try
            {
                // Reads the current fiscal period from the user's settings. If none is found, both
                // period dates stay null and are passed to the report as empty strings.
                DorehMali dorehMali
                        = ForooshgahContext.DorehMali.FirstOrDefault(item => item.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari);
                DateTime? shoroDorehMali
                    = null;
                DateTime? payanDorehMali
                    = null;
                if (dorehMali != null)
                {
                    shoroDorehMali = dorehMali.TarikhShoro;
                    payanDorehMali = dorehMali.TarikhPayan;
                }

                var reportData = GetFactorReportTemp(reportName);
                var stimulReport = new StiReport();
                stimulReport.Load(reportData);
                stimulReport.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                // The DataTable name must match the data source the template expects, or the
                // report's bands get no rows.
                stimulReport.RegData(ConvertListToDataTable(ResultList));
                stimulReport.Compile();
                // Variables are assigned after Compile, so they are set on the compiled report.
                stimulReport["RialToman"] = App.RialToToman;
                stimulReport["AzTarikh"] = FromDate.ToString("d", CultureInfo.InvariantCulture);
                stimulReport["TaTarikh"] = ToDate.ToString("d", CultureInfo.InvariantCulture);
                stimulReport["AzTarikhPersion"] = new PersianDate(FromDate).ToDateString();
                stimulReport["TaTarikhPersion"] = new PersianDate(ToDate).ToDateString();
                stimulReport["DorehMaliJariId"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;
                // With no warehouse selected, the report gets -1 and an "all items" caption.
                stimulReport["AnbarId"] = SelectedAnbar == null ? -1 : SelectedAnbar.ID;
                stimulReport["AnbarOnvan"] = SelectedAnbar == null ? "همه موارد" : SelectedAnbar.Onvan;

                stimulReport["TarikhShamsi"] = new PersianDate(DateTime.Now).ToDateString();
                stimulReport["ShoroDorehMali"] = shoroDorehMali.HasValue ? shoroDorehMali.Value.ToString("d", CultureInfo.InvariantCulture) : "";
                stimulReport["PayanDorehMali"] = payanDorehMali.HasValue ? payanDorehMali.Value.ToString("d", CultureInfo.InvariantCulture) : "";

                // The user's stored print settings choose between preview and direct printing, and
                // supply the printer and copy count.
                PrintSettings printSettings;
                using (var session
                    = new SessionHandler())
                    printSettings
                        = session.Session.GetUserSettings<PrintSettings>();
                //چاپ بصورت پیش نمایش
                if (printSettings.PrintPriviewReportActive == true)
                {
                    // In preview mode the viewer is shown and the method returns, so the Printing
                    // hook below is never attached.
                    stimulReport.ShowWithWpf(System.Windows.Application.Current.MainWindow, true);
                    return;
                }

                stimulReport.Render();
                StiOptions.Viewer.Windows.ShowOpenButton = false;
                // Attached after Render, so any print started from the compiled report goes
                // through CompiledReport_Printing.
                stimulReport.CompiledReport.Printing += CompiledReport_Printing;

                // Stored in properties so the Printing handler can reuse them later.
                ReportPrinter = printSettings.ReportPrinter;
                ReportCount = (short)printSettings.TedadPrintReport;

                var windowService = new WindowDialogService();
                var printViewModel = new PrintViewModel(stimulReport, ReportPrinter, ReportCount);
                windowService.ShowDialog("چاپ", printViewModel);

                Application.Current.MainWindow.Focus();
            }
            catch (Exception ex)
            {
                // Turns the generic exception window off only for this call, so the user sees the
                // print-specific message instead, then turns it back on.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_KardexTedadiKalaViewModel)
                                                                , MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
            }


        }

        /// <summary>
        /// Copies the five displayed fields of each good into a table with string-typed columns,
        /// the default for Columns.Add with only a name. An empty list gives a table with columns
        /// and no rows.
        /// </summary>
        private static DataTable ConvertListToDataTable(List<Kala> list)
        {
            // New table.
            DataTable table = new DataTable("ForooshNarafteHaListDataSource");

            var props = list.GetType().GetProperties();


            table.Columns.Add("CodeKala");
            table.Columns.Add("OnvanKala");
            table.Columns.Add("Mojoodi");
            table.Columns.Add("AkharinGheymatKharid");
            table.Columns.Add("GheymatForoosh");

            foreach (var item in list)
            {
                table.Rows.Add(new Object[]
                {
            item.Code,
            item.Onvan,
            item.MojoodiKol,
            item.AkharinGheymatKharid,
            item.GheymatForoosh
                });
            }
            return table;
        }

        private short ReportCount { get; set; }
        private string ReportPrinter { get; set; }
        /// <summary>
        /// Runs when the compiled report starts printing. It sets zero copies, no printer and an
        /// aborted dialog result, then opens the app's own print dialog with the saved printer and
        /// copy count.
        /// </summary>
        private void CompiledReport_Printing(object sender, EventArgs e)
        {
            StiReport iReport = sender as StiReport;

            iReport.PrinterSettings.Copies = 0;
            iReport.PrinterSettings.PrinterName = "";
            iReport.PrinterSettings.PrintDialogResult = System.Windows.Forms.DialogResult.Abort;


            var windowService = new WindowDialogService();
            var printViewModel = new PrintViewModel(iReport, ReportPrinter, ReportCount);
            windowService.ShowDialog("چاپ", printViewModel);
            // After that dialog closes, the first Stimulsoft WPF viewer window found is closed and
            // the search stops.
            foreach (var item in Application.Current.Windows)
            {
                if (item.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    Window x = item as Window;
                    x.Close();
                    return;
                }
            }
        }
    }
}
