/*
 * View model that reports goods whose total stock is below their minimum warehouse quantity. The
 * constructor starts loading that list on a worker thread. The search command reloads it and then
 * filters it by a case-insensitive substring of the item title. The print command renders an
 * embedded Stimulsoft template to bytes and a temp file, loads those bytes, and feeds it the
 * current list as a DataTable. It then previews or prints, depending on the user's print settings.
 * IsBusy and BusyContent drive the busy indicator during loading.
 */
using Arash;
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Setting;
using GalaSoft.MvvmLight;
using Mercury.Framework;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Printing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Forooshgah.ViewModel.Report
{
    public class SefareshPointReportViewModel : ViewModel
    {
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.SefareshPointReport);

        /// <summary>
        /// Backing field for SefareshList.
        /// </summary>
        List<Kala> sefareshList;

        public SefareshPointReportViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(SearchAction);
            PrintCommand = new FrooshgahRelayCommand(PrintAction);
            HelpIndexing.Index = HelpIndedx.SefareshPointKala;
            BusyContent = "در حال خواندن اطلاعات";
            // Not awaited: the constructor returns while the load runs, and SefareshList stays
            // null until it completes.
            GetKalaList();
        }

        public FrooshgahRelayCommand SearchCommand { get; set; }
        public FrooshgahRelayCommand PrintCommand { get; set; }

        private void PrintAction(object obj = null)
        {
            try
            {
                // Holds the compiled, rendered template as bytes, not a file path; StiReport.Load
                // takes those bytes.
                var reportPath = GetFactorReportTemp(ReportName);

                StiReport report = new StiReport();
                report.Load(reportPath);
                report.Compile();
                // Set after Compile, through the compiled report's indexer, to today's date as a
                // Persian calendar date string.
                report["TarikhShamsi"] = new Arash.PersianDate(DateTime.Now).ToDateString();
                // The list is registered as a DataTable, under its table name SefareshListReport.
                report.RegData(ConvertListToDataTable(SefareshList));

                PrintSettings printSettings;
                // Settings are read from the session on every print, so a changed preview setting
                // applies without reopening the view.
                using (var handler = new SessionHandler())
                {
                    printSettings = handler.Session.GetUserSettings<PrintSettings>();
                }

                if (printSettings.PrintPriviewReportActive)
                {
                    report.ShowWithWpf(Application.Current.MainWindow);
                }
                else
                {
                    report.Render();
                    report.Print(true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its own window suppressed, then the flag is
                // restored for other callers. Only the printer message below is shown to the user.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }
        }

        /// <summary>
        /// Copies four fields of each Kala into string columns: Code to ID, Onvan, MojoodiKol to
        /// Mojoodi, and HadeaghalMeghdarKalaDarAnbar to HadeaghalMojoodiAnbar. A null list throws
        /// at GetType, which PrintAction's catch turns into its printer message.
        /// </summary>
        private DataTable ConvertListToDataTable(List<Kala> list)
        {
            DataTable table = new DataTable("SefareshListReport");

            PropertyInfo[] propertyInfos = list.GetType().GetProperties();

            table.Columns.Add("ID");
            table.Columns.Add("Onvan");
            table.Columns.Add("Mojoodi");
            table.Columns.Add("HadeaghalMojoodiAnbar");

            foreach (var item in list)
            {
                DataRow dr = table.NewRow();
                dr["ID"] = item.Code;
                dr["Onvan"] = item.Onvan;
                dr["Mojoodi"] = item.MojoodiKol;
                dr["HadeaghalMojoodiAnbar"] = item.HadeaghalMeghdarKalaDarAnbar;
                table.Rows.Add(dr);
            }

            return table;
        }

        /// <summary>
        /// Builds the temp file name by swapping .mrt for .tmp, e.g.
        /// Forooshgah.Reports.SefareshPointReport.mrt becomes
        /// Forooshgah.Reports.SefareshPointReport.tmp in ReportFolder. The folder is created first
        /// if missing.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!System.IO.Directory.Exists(FactorService.ReportFolder))
                System.IO.Directory.CreateDirectory(FactorService.ReportFolder);

            var tempFilePath = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));

            byte[] bytes = null;

            // Clears any earlier temp file; File.Delete does not throw when the file is absent.
            File.Delete(tempFilePath);

            // The name must match a manifest resource exactly; otherwise the stream is null and
            // reading its Length throws.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
            }

            StiReport report = new StiReport();
            report.Load(bytes);
            // Adds a SQL connection named Connection with the application's connection string, so
            // the template's queries can run during Render.
            report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();
            bytes = report.SaveToByteArray();
            File.WriteAllBytes(tempFilePath, bytes);
            return bytes;
        }

        /// <summary>
        /// Always reloads from the database first, so each search filters the full list, not the
        /// last result. For example, "Tea" matches "Green tea" because both sides are lowercased.
        /// An empty search leaves the unfiltered list.
        /// </summary>
        private async void SearchAction(object obj = null)
        {
            await GetKalaList();
            if (string.IsNullOrEmpty(SearchKalaName))
                return;

            SefareshList = SefareshList.Where(k => k.Onvan.ToLower().Contains(SearchKalaName.ToLower())).ToList();
        }
        /// <summary>
        /// IsBusy stays true only while the query runs on the thread pool.
        /// </summary>
        private async Task GetKalaList()
        {
            IsBusy = true;
            await Task.Run(() => GetKalaListAsync());
            IsBusy = false;
        }

        /// <summary>
        /// Loads every Kala into memory before filtering. The comparison is strict: stock 3 with
        /// minimum 5 is listed, while stock 5 with minimum 5 is not.
        /// </summary>
        private void GetKalaListAsync()
        {
            SefareshList = ForooshgahContext.Kala.ToList().Where(k => k.MojoodiKol < k.HadeaghalMeghdarKalaDarAnbar).ToList();
        }

        #region properties

        /// <summary>
        /// Manifest resource name of the template, also used to name the temp file.
        /// </summary>
        private string ReportName = "Forooshgah.Reports.SefareshPointReport.mrt";

        public List<Kala> SefareshList
        {
            get { return sefareshList; }
            set { Set(ref sefareshList, value); }
        }

        private string searchKalaName;
        public string SearchKalaName
        {
            get { return searchKalaName; }
            set { Set(ref searchKalaName, value); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                Set(ref _isBusy, value);
            }
        }

        private string _busyContent;
        public string BusyContent
        {
            get
            {
                return _busyContent;
            }

            set
            {
                Set(ref _busyContent, value);
            }
        }

        #endregion
    }
}
