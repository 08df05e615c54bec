/*
 * Builds a Stimulsoft report from the figures in a SoodZyan object and sends it to preview or to
 * the print dialog. GetFactorReportTemp turns an embedded .mrt resource into compiled, rendered
 * report bytes and writes a .tmp copy. SetPrintParameter loads those bytes, compiles them and
 * fills the variables with the formatted amounts, the name of the first VahedSenfi and the current
 * date. It then renders the report, hooks the Printing event and either opens the WPF viewer or
 * shows the print dialog. Print covers the other path: preview, or PrintAsPdf with ReportPrinter
 * and ReportCount, which SetPrintParameter stores from PrintSettings when preview is off.
 */
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.Converter;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Forooshgah.ViewModel.Dialog;
using Mercury.Framework;
using NHibernate.Linq;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Forooshgah.UIModel;
using PdfPageOrientation = Spire.Pdf.PdfPageOrientation;
using PdfPageSize = Spire.Pdf.PdfPageSize;
using Size = System.Drawing.Size;

namespace Forooshgah.Reports.ReportManager
{
    public class SoodZyanReport : ReportManager
    {
        private SoodZyan soodZyanDataReport;

        public SoodZyan SoodZyanDataReport
        {
            get { return soodZyanDataReport; }
            set { soodZyanDataReport = value; }
        }

        /// <summary>
        /// As in the other report classes, "Forooshgah.Reports.X.mrt" is saved as
        /// "Forooshgah.Reports.X.tmp" in FactorService.ReportFolder after any old copy is deleted.
        /// A resource name that does not match gives a null stream and a NullReferenceException.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!(Directory.Exists(FactorService.ReportFolder)))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }

            string tempFileName = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] fileContents = null;
            File.Delete(tempFileName);
            var allResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                fileContents = new byte[stream.Length];
                stream.Read(fileContents, 0, fileContents.Length);
            }

            StiReport stimulsoftReport = new StiReport();
            stimulsoftReport.Load(fileContents);
            stimulsoftReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            stimulsoftReport.Compile();
            stimulsoftReport.Render();
            fileContents = stimulsoftReport.SaveToByteArray();
            File.WriteAllBytes(tempFileName, fileContents);
            return fileContents;
        }

        /// <summary>
        /// When preview is off, PrintAsPdf prints to ReportPrinter, or asks with a dialog if that
        /// is empty.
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

            PrintAsPdf(report);

        }

        /// <summary>
        /// SoodZyanDataReport must be set before the call. A null value throws on the first amount
        /// line, and the catch returns null. Compile runs before any variable is assigned, so every
        /// value goes to the compiled instance.
        /// </summary>
        public override StiReport SetPrintParameter(string reportName)
        {
            try
            {
                byte[] reportTemp = GetFactorReportTemp(reportName);
                StiReport stiReport = new StiReport();

                stiReport.Load(reportTemp);
                stiReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                stiReport.Compile();

                StringBuilder sb = new StringBuilder();


                // The unit text comes from UnitConverter with a fixed parameter. If the converter
                // returns null, the null-conditional call stores null.
                stiReport["vahed"] = new UnitConverter().Convert(null, null, "ریال", null)?.ToString();


                // Each amount goes through UnitPriceConverter with parameter true, then
                // Convert.ToDecimal, then the "##,###" format. For example, 1234567 becomes
                // "1,234,567" and 1234.6 becomes "1,235". Zero becomes an empty string, because
                // every digit placeholder is optional. The group separator follows the current
                // culture.
                stiReport["HazinehAmaliate"] = Convert.ToDecimal(new UnitPriceConverter().Convert(SoodZyanDataReport.HazinehAmiliati, null, true, null)).ToString("##,###");
                stiReport["KhalesForoosh"] = Convert.ToDecimal(new UnitPriceConverter().Convert(SoodZyanDataReport.KhalesForoosh, null, true, null)).ToString("##,###");

                stiReport["GheymatTamamShodehKalayeForooshRafteh"] = Convert.ToDecimal(new UnitPriceConverter().Convert(SoodZyanDataReport.BahayeTamamShodehKalayeForooshRafte, null, true, null)).ToString("##,###");
                stiReport["MaliatAvarez"] = Convert.ToDecimal(new UnitPriceConverter().Convert(SoodZyanDataReport.MaliatForoosh, null, true, null)).ToString("##,###");
                stiReport["SoodZyanKhales"] = Convert.ToDecimal(new UnitPriceConverter().Convert(SoodZyanDataReport.SoodKhales, null, true, null)).ToString("##,###");
                stiReport["SoodZyanNakhales"] = Convert.ToDecimal(new UnitPriceConverter().Convert(SoodZyanDataReport.SoodNakhales, null, true, null)).ToString("##,###");
                stiReport["SoodZyanAmaliate"] = Convert.ToDecimal(new UnitPriceConverter().Convert(SoodZyanDataReport.SoodAmaliate, null, true, null)).ToString("##,###");

                // Takes the first VahedSenfi with its Shahr fetched in the same query. When there
                // is none, FirstOrDefault returns null, and reading Nam throws into the catch.
                VahedSenfi vahed = ForooshgahContext.VahedSenfi.Fetch(vahedSenfi => vahedSenfi.Shahr).FirstOrDefault();
                stiReport["EmployName"] = vahed.Nam;
                // Here TarikhShamsi is the current culture's short date, not a PersianDate string.
                stiReport["TarikhShamsi"] = DateTime.Now.ToShortDateString();

                stiReport.Render();
                // StiOptions is static, so this setting stays in effect for all later viewers.
                StiOptions.Viewer.Windows.ShowOpenButton = false;

                // The handler is attached before the preview branch, so printing from the preview
                // viewer also goes through the application's print dialog.
                stiReport.CompiledReport.Printing += CompiledReport_Printing;
                PrintSettings printSettings;
                using (SessionHandler sessionHandler = new SessionHandler(false, false, false, false, false))
                    printSettings = sessionHandler.Session.GetUserSettings<PrintSettings>();

                // Preview returns null, as a failure does. ReportPrinter and ReportCount are left
                // as they were, and the Printing handler uses them.
                if (printSettings.PrintPriviewReportActive)
                {
                    stiReport.ShowWithWpf(System.Windows.Application.Current.MainWindow);
                    return null;
                }

                ReportPrinter = printSettings.ReportPrinter;
                // The unchecked cast wraps values outside the short range. For example, 40000
                // becomes -25536.
                ReportCount = (short)(printSettings.TedadPrintReport);



                WindowDialogService windowDialogService = new WindowDialogService();

                PrintViewModel printViewModel = new PrintViewModel(stiReport, ReportPrinter, ReportCount);

                windowDialogService.ShowDialog("چاپ", printViewModel, false, false, true,
                    System.Windows.ResizeMode.CanResizeWithGrip, System.Windows.WindowState.Normal);

                System.Windows.Application.Current.MainWindow.Focus();
                return stiReport;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
                LogManager.Instance.LogError(new LogData(
                    LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_MoroorGardeshMaliTarafHesabKhasReport),
                    MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                return null;

            }

        }

        /// <summary>
        /// Sender must be the StiReport being printed. Its own print is given zero copies, an empty
        /// printer name and an Abort dialog result, and then the application's print dialog is
        /// shown with the stored printer and count.
        /// </summary>
        private void CompiledReport_Printing(object sender, EventArgs e)
        {
            StiReport stiReport = sender as StiReport;

            stiReport.PrinterSettings.Copies = 0;
            stiReport.PrinterSettings.PrinterName = "";
            stiReport.PrinterSettings.PrintDialogResult = System.Windows.Forms.DialogResult.Abort;

            WindowDialogService windowDialogService = new WindowDialogService();

            PrintViewModel printViewModel = new PrintViewModel(stiReport, ReportPrinter, ReportCount);

            windowDialogService.ShowDialog("چاپ", printViewModel, false, false, true,
                System.Windows.ResizeMode.CanResizeWithGrip, System.Windows.WindowState.Normal);

            // Matches the viewer by its full type name string and closes only the first matching
            // window.
            foreach (System.Windows.Window w in System.Windows.Application.Current.Windows)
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
