/*
 * Builds a Stimulsoft report for one account over a date range, taking its filters from properties
 * the caller sets before calling. GetFactorReportTemp loads the .mrt template from an embedded
 * resource, compiles and renders it once against the database, writes a .tmp copy to the report
 * folder and returns the serialized bytes. Print(string) and SetPrintParameter load those bytes
 * into a fresh StiReport, assign the report variables and render it. SetPrintParameter then uses
 * the user's PrintSettings to choose between a WPF preview and the application's print dialog, and
 * hooks the compiled report's Printing event so that printing from the viewer goes through the
 * same dialog. Failures in either entry point are logged and shown to the user instead of being
 * thrown.
 */
using Arash;
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.Converter;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Reports.ReportManager;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.ViewModel.Report;
using Mercury.Framework;
using NHibernate.Linq;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Forooshgah.Reports
{
    public class MoroorGardeshMaliTarafHesabReport : ReportManager.ReportManager

    {
        private bool rialToman;
        private DateTime? fromDate;
        private DateTime? toDate;
        private int tarafHesabId;
        private VahedSenfi selectedShobeh;
        private int shobehJariId;

        public bool RialToman
        {
            get { return rialToman; }
            set { rialToman = value; }
        }


        public DateTime? FromDate
        {
            get { return fromDate; }
            set { fromDate = value; }
        }

        public DateTime? ToDate
        {
            get { return toDate; }
            set { toDate = value; }
        }

        public int TarafHesabId
        {
            get { return tarafHesabId; }
            set { tarafHesabId = value; }
        }

        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set { selectedShobeh = value; }
        }

        public int ShobehJariId
        {
            get { return shobehJariId; }
            set { shobehJariId = value; }
        }

        /// <summary>
        /// FromDate and ToDate must both be set. Reading Value on a null one throws
        /// InvalidOperationException, which the catch below handles. This overload takes RialToman
        /// and ShobehJariId from this instance's properties.
        /// </summary>
        public void Print(string reportName)
        {
            try
            {
                byte[] reportTemp = GetFactorReportTemp(reportName);
                StiReport stiReport = new StiReport();

                stiReport.Load(reportTemp);
                stiReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));


                stiReport["AzTarikh"] = FromDate.Value;
                stiReport["TaTarikh"] = ToDate.Value;


                // AzTarikh and TaTarikh carry the raw DateTime values, and these two carry the
                // same dates as Persian calendar strings built by PersianDate.ToDateString.
                stiReport["AzTarikhPersian"] = new PersianDate(FromDate.Value).ToDateString();
                stiReport["TaTarikhPersian"] = new PersianDate(ToDate.Value).ToDateString();

                stiReport["TarafHesabId"] = TarafHesabId;
                stiReport["ShobehJariId"] = ShobehJariId;

                stiReport["IDDorehJari"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;

                stiReport["RialToman"] = RialToman;
                // TarikhShamsi is assigned after Compile, so it goes to the compiled instance that
                // Render uses. The variables above were assigned on the loaded template before
                // compiling.
                stiReport.Compile();
                stiReport["TarikhShamsi"] = new PersianDate(DateTime.Now).ToDateString();
                stiReport.Render();
            }
            catch (Exception ex)
            {
                // The exception window is turned off only around Handle and is then set back to
                // true, whatever its earlier value, so the user sees the single error dialog below
                // instead.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                LogManager.Instance.LogError(new LogData(
                    LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_MoroorGardeshMaliTarafHesabReport),
                    MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }

        }

        /// <summary>
        /// Every call rebuilds the bytes from the embedded resource. For example, the resource
        /// "Forooshgah.Reports.X.mrt" becomes the file "Forooshgah.Reports.X.tmp" in
        /// FactorService.ReportFolder. Replace changes every ".mrt" in the name, and a name without
        /// ".mrt" keeps the resource name unchanged.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!(Directory.Exists(FactorService.ReportFolder)))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }

            string tempFileName = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] fileContents = null;
            // File.Delete does not throw when the file is absent, but it does need the folder to
            // exist, which is why the folder is created first.
            File.Delete(tempFileName);
            // GetManifestResourceStream returns null when no resource has exactly this name, so
            // stream.Length then throws NullReferenceException, which the callers' catch blocks
            // receive.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                fileContents = new byte[stream.Length];
                stream.Read(fileContents, 0, fileContents.Length);
            }

            StiReport stimulsoftReport = new StiReport();
            stimulsoftReport.Load(fileContents);
            stimulsoftReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            // The template is compiled and rendered against the connection added above, then
            // serialized with SaveToByteArray. The same bytes are written to the .tmp file and
            // returned, and callers load them into a new report.
            stimulsoftReport.Compile();
            stimulsoftReport.Render();
            fileContents = stimulsoftReport.SaveToByteArray();
            File.WriteAllBytes(tempFileName, fileContents);
            return fileContents;
        }

        /// <summary>
        /// Reads PrintSettings in a short-lived session. When preview is on, the report opens in
        /// the WPF viewer owned by the main window. Otherwise Stimulsoft's own Print runs.
        /// </summary>
        public override void Print(StiReport report)
        {
            PrintSettings printSettings;
            using (SessionHandler sessionHandler = new SessionHandler(false, false, false, false, false))
                printSettings = sessionHandler.Session.GetUserSettings<PrintSettings>();
            if (printSettings.PrintPriviewReportActive)
            {
                report.ShowWithWpf(System.Windows.Application.Current.MainWindow);
                return;
            }

            report.Print();
        }

        public override StiReport SetPrintParameter(string reportName)
        {
            try
            {
                // Unlike Print(string), this method takes ShobehJariId from App.ShobehJari and
                // RialToman from App.RialToToman, not from this instance's properties, and it
                // stores the account under the key "TarafHesabID". All variables here are assigned
                // after Compile.
                byte[] reportTemp = GetFactorReportTemp(reportName);
                StiReport stiReport = new StiReport();

                stiReport.Load(reportTemp);
                stiReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                stiReport.Compile();
                stiReport["AzTarikh"] = FromDate.Value;
                stiReport["TaTarikh"] = ToDate.Value;

                stiReport["TarafHesabID"] = TarafHesabId;
                stiReport["ShobehJariId"] = App.ShobehJari;

                stiReport["IDDorehJari"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;

                stiReport["AzTarikhPersian"] = new PersianDate(FromDate.Value).ToDateString();
                stiReport["TaTarikhPersian"] = new PersianDate(ToDate.Value).ToDateString();
                stiReport["TarikhShamsi"] = new PersianDate(DateTime.Now).ToDateString();
                stiReport["RialToman"] = App.RialToToman;
                stiReport.Render();
                // StiOptions is static, so hiding the viewer's Open button affects every viewer
                // shown later in the process.
                StiOptions.Viewer.Windows.ShowOpenButton = false;

                // A handler is added on each call to the new compiled report. It replaces the
                // viewer's own print with the application's print dialog.
                stiReport.CompiledReport.Printing += CompiledReport_Printing;
                PrintSettings printSettings;
                using (SessionHandler sessionHandler = new SessionHandler(false, false, false, false, false))
                    printSettings = sessionHandler.Session.GetUserSettings<PrintSettings>();

                // Preview returns null, just as a failure does. ReportPrinter and ReportCount are
                // not updated on this path, so a print started from the viewer uses whatever an
                // earlier call left there, or the defaults null and 0.
                if (printSettings.PrintPriviewReportActive)
                {
                    stiReport.ShowWithWpf(System.Windows.Application.Current.MainWindow);
                    return null;
                }

                ReportPrinter = printSettings.ReportPrinter;
                // The cast runs in the default unchecked context, so a count outside the short
                // range wraps. For example, 40000 becomes -25536.
                ReportCount = (short)(printSettings.TedadPrintReport);



                WindowDialogService windowDialogService = new WindowDialogService();

                PrintViewModel printViewModel = new PrintViewModel(stiReport, ReportPrinter, ReportCount, null);

                windowDialogService.ShowDialog("چاپ", printViewModel, false, false, true,
                    ResizeMode.CanResizeWithGrip, WindowState.Normal);

                // After the modal print dialog closes, focus goes back to the main window.
                Application.Current.MainWindow.Focus();
                return stiReport;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
                LogManager.Instance.LogError(new LogData(
                    LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_MoroorGardeshMaliTarafHesabReport),
                    MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                return null;

            }

        }
        /// <summary>
        /// Expects sender to be the StiReport whose print was started. It sets that report's own
        /// printer settings to zero copies, an empty printer name and an Abort dialog result, then
        /// shows the application's print dialog with the stored ReportPrinter and ReportCount.
        /// </summary>
        private void CompiledReport_Printing(object sender, EventArgs e)
        {
            StiReport stiReport = sender as StiReport;

            stiReport.PrinterSettings.Copies = 0;
            stiReport.PrinterSettings.PrinterName = "";
            stiReport.PrinterSettings.PrintDialogResult = System.Windows.Forms.DialogResult.Abort;

            WindowDialogService windowDialogService = new WindowDialogService();

            PrintViewModel printViewModel = new PrintViewModel(stiReport, ReportPrinter, ReportCount, null);

            windowDialogService.ShowDialog("چاپ", printViewModel, false, false, true,
                ResizeMode.CanResizeWithGrip, WindowState.Normal);

            // The viewer window is found by its full type name string, and only the first match is
            // closed.
            foreach (Window w in Application.Current.Windows)
            {
                if (w.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    w.Close();
                    break;
                }
            }

        }

    }
}
