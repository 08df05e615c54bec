/*
 * Builds a commission report for a date range and a branch. The search command asks
 * ForooshgahContext for commission rows and copies each one into a PoorsantModel in LsPoorsant.
 * The print command loads the embedded Stimulsoft template, renders it once into a .tmp file and
 * reloads it. It then binds LsPoorsant as a DataTable along with Persian date variables. Depending
 * on the user's stored PrintSettings, it either shows a WPF preview or renders the report and
 * opens a print dialog. Print uses whatever LsPoorsant holds from the most recent search.
 */
using Arash;
using Commons.Foundation;
using Commons.Reactive;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using Mercury.Framework;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Forooshgah.ViewModel.Report
{
    class PoorsantReportViewModel : ViewModel
    {
        public override bool HasPermission
        {
            get
            {
                return PermissionHandler.HasPermission(Permissions.Poorsant);
            }
        }
        /// <summary>
        /// Manifest resource name of the template; GetFactorReportTemp passes it straight to
        /// GetManifestResourceStream, so it must match the embedded resource exactly.
        /// </summary>
        string ReportName = "Forooshgah.Reports.Poorsant.mrt";
        string reportPrinter;
        short reportCount;
        public PoorsantReportViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(SearchOnPoorsantReportAction);
            PrintCommand = new FrooshgahRelayCommand(PrintPoorsantAction);
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            // This writes the backing fields directly through out parameters, so its dates replace
            // today's without passing through Set.
            PublicFunctions.GetReportDatePeriod(out _fromDate, out _toDate);
            HelpIndexing.Index = HelpIndedx.poorsant;
        }
        /// <summary>
        /// Loads the named embedded template, attaches the SQL connection, then compiles and
        /// renders it. The rendered bytes are saved under ReportFolder with .mrt swapped for .tmp,
        /// for example Forooshgah.Reports.Poorsant.tmp, and are also returned.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!Directory.Exists(FactorService.ReportFolder))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }
            string name = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] bs = null;
            // Any earlier temp file is removed before the new bytes are written further down.
            File.Delete(name);
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                bs = new byte[stream.Length];
                stream.Read(bs, 0, bs.Length);
            }
            StiReport report = new StiReport();
            report.Load(bs);
            report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();
            bs = report.SaveToByteArray();
            File.WriteAllBytes(name, bs);
            return bs;
        }
        private void PrintPoorsantAction(object obj)
        {
            try
            {
                // The bytes from the temp render are loaded again, so the connection is added and
                // Compile is called a second time before data and variables are set.
                byte[] bsResult = GetFactorReportTemp(ReportName);
                StiReport report = new StiReport();
                report.Load(bsResult);
                report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                report.Compile();
                // ConvertListToDataTable names the table "Poorsant" and its columns column1 to
                // column5.
                report.RegData(ConvertListToDataTable(LsPoorsant));
                // The variable names must match those declared in the template. FromDate and
                // ToDate are shown as Persian calendar strings, and TarikhShamsi holds the time of
                // printing.
                report["AzTarikhPersian"] = new PersianDate(FromDate).ToDateString();
                report["TaTarikhPersian"] = new PersianDate(ToDate).ToDateString();
                report["TarikhShamsi"] = new PersianDate(DateTime.Now).ToDateString();
                report["RialToman"] = App.RialToToman;
                PrintSettings printsetting;
                using (SessionHandler session = new SessionHandler())
                {
                    printsetting = session.Session.GetUserSettings<PrintSettings>();
                }
                // When preview is on, the report is shown in a viewer owned by the main window.
                // Otherwise it is rendered here and handed to PrintViewModel with the printer and
                // copy count stored for the user.
                if (printsetting.PrintPriviewReportActive)
                {
                    report.ShowWithWpf(Application.Current.MainWindow);
                }
                else
                {
                    report.Render();
                    ReportPrinter = printsetting.ReportPrinter;
                    // The stored copy count is narrowed to short for ReportCount.
                    ReportCount = (short)printsetting.TedadPrintReport;
                    WindowDialogService dialog = new WindowDialogService();
                    PrintViewModel printvm = new PrintViewModel(report, ReportPrinter, ReportCount);
                    dialog.ShowDialog("چاپ", printvm);
                    // Focus returns to the main window once the modal print dialog closes.
                    Application.Current.MainWindow.Focus();
                }
            }
            catch (Exception ex)
            {
                // The exception window is turned off while the error is logged and then turned
                // back on. The user sees only the Persian printer message that follows.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }
        }
        /// <summary>
        /// Adds five columns, column1 to column5, and fills each row in this order: seller, total
        /// sales, total value of goods sold, commission percent and commission amount.
        /// </summary>
        private static DataTable ConvertListToDataTable(ObservableCollection<PoorsantModel> list)
        {
            DataTable table = new DataTable("Poorsant");

            var props = list.GetType().GetProperties();

            int columnNumber = 5;

            for (int i = 0; i < columnNumber; i++)
            {
                table.Columns.Add(string.Format("column{0}", i + 1));
            }

            foreach (PoorsantModel item in list)
            {
                table.Rows.Add(item.Forooshandeh, item.JameKoleForoosh
                    , item.JameGhaymatKalaHayeForooshRafteh, item.DarsatehPoorsant, item.Poorsant);
            }

            return table;
        }
        public string ReportPrinter
        {
            get { return reportPrinter; }
            set { reportPrinter = value; }
        }
        public short ReportCount
        {
            get
            {
                return reportCount;
            }
            set { reportCount = value; }
        }
        public FrooshgahRelayCommand PrintCommand { get; set; }
        DateTime _fromDate;
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                Set(ref _fromDate, value, "FromDate");
            }
        }
        DateTime _toDate;
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                Set(ref _toDate, value, "ToDate");
            }
        }
        EList<Poorsant> _poorsantList;
        public EList<Poorsant> PoorsantList
        {
            get { return _poorsantList; }
            set
            {
                Set(ref _poorsantList, value, "PoorsantList");
            }
        }
        private VahedSenfi selectedShobeh;
        public VahedSenfi SelectedShobeh
        {
            get
            {
                return selectedShobeh;
            }
            set
            {
                Set(ref selectedShobeh, value, "SelectedShobeh");
            }
        }
        public FrooshgahRelayCommand SearchCommand { get; set; }
        public ObservableCollection<PoorsantModel> LsPoorsant
        {
            get
            {
                return lsPoorsant;
            }
            set
            {
                lsPoorsant = value;
            }
        }
        ObservableCollection<PoorsantModel> lsPoorsant;
        void SearchOnPoorsantReportAction(object obj = null)
        {
            // The existing collection is cleared and refilled rather than replaced, because the
            // LsPoorsant setter raises no change notification.
            if (LsPoorsant == null)
                LsPoorsant = new ObservableCollection<PoorsantModel>();
            else
                LsPoorsant.Clear();
            // The branch filter is App.ShobehJari when it is not -1. Otherwise it is the selected
            // branch's ID, or -1 when none is selected. For example, with ShobehJari at -1 and a
            // selected branch whose ID is 3, the query gets 3.
            PoorsantList = (ForooshgahContext.PoorsantReport(FromDate, ToDate, App.ShobehJari != -1 ? App.ShobehJari : (SelectedShobeh != null ? SelectedShobeh.ID : -1))).ToEList();
            foreach (Poorsant p in PoorsantList)
            {
                PoorsantModel pm = new PoorsantModel();
                // The seller's display name is the first name and family name joined by one space.
                pm.Forooshandeh = p.Nam + " " + p.NamKhanevadegi;
                pm.JameKoleForoosh = p.JamForoosh;
                pm.JameGhaymatKalaHayeForooshRafteh = p.JamKharid;
                pm.DarsatehPoorsant = p.DarsadPoorsant;
                pm.Poorsant = p.Meghdar;
                LsPoorsant.Add(pm);
            }
        }
    }
}
