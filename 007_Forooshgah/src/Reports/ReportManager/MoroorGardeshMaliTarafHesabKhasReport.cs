/*
 * Renders a Stimulsoft report for one account over a date range, with two search-date strings
 * passed through unchanged. GetFactorReportTemp prepares the report bytes from an embedded .mrt
 * resource and writes a .tmp copy to the report folder. SetPrintParameter loads them into a new
 * report, assigns the variables and returns the rendered report, or null after logging and showing
 * an error. Print then either opens that report in the WPF preview or sends it to PrintAsPdf in
 * the base class, depending on the user's PrintSettings.
 */
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Data.SqlClient;
using System.Windows;
using Forooshgah.UIModel;
using Mercury.Framework;
using Spire.Pdf;
using PdfPageOrientation = Spire.Pdf.PdfPageOrientation;
using PdfPageSize = Spire.Pdf.PdfPageSize;
using Size = System.Drawing.Size;
using Stimulsoft.Report.Export;
using System.Windows.Media;
using System.Printing;
using System.Windows.Controls;
using PageMediaSize = System.Printing.PageMediaSize;

namespace Forooshgah.Reports.ReportManager
{
    public class MoroorGardeshMaliTarafHesabKhasReport : ReportManager
    {
        private bool rialToman;
        private DateTime? fromDate;
        private DateTime? toDate;
        private int tarafHesabId;
        private string azSearchDate;
        private string taSearchDate;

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

        public string AzSearchDate
        {
            get { return azSearchDate; }
            set { azSearchDate = value; }
        }

        public string TaSearchDate
        {
            get { return taSearchDate; }
            set { taSearchDate = value; }
        }

        /// <summary>
        /// For example, "Forooshgah.Reports.X.mrt" is written as "Forooshgah.Reports.X.tmp" after
        /// any earlier copy is deleted. The folder check comes first because File.Delete fails on a
        /// missing directory, although not on a missing file. A resource name that does not match
        /// yields a null stream and a NullReferenceException.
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
        /// PrintSettings is read in a session that is disposed right away. When preview is off,
        /// PrintAsPdf uses ReportPrinter and ReportCount. This class does not assign them, so they
        /// hold whatever a caller set, and an empty printer name makes PrintAsPdf ask with a print
        /// dialog.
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
        /// FromDate and ToDate must be set, since Value on a null one throws and the method returns
        /// null. TarafHesabId defaults to 0 when it is not assigned.
        /// </summary>
        public override StiReport SetPrintParameter(string reportName)
        {
            try
            {
                byte[] reportTemp = GetFactorReportTemp(reportName);
                StiReport stiReport = new StiReport();

                stiReport.Load(reportTemp);
                stiReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));

                // The dates and IDDorehJari are assigned on the template before Compile. The rest
                // are assigned on the compiled instance that Render uses.
                stiReport["AzTarikh"] = FromDate.Value;
                stiReport["TaTarikh"] = ToDate.Value;
                // The fiscal period value comes from the shared ForooshgahContext user settings,
                // not from this instance.
                stiReport["IDDorehJari"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;
                stiReport.Compile();
                stiReport["TarafHesabID"] = TarafHesabId;
                // The search-date strings are stored exactly as given. No parsing or checking
                // happens here.
                stiReport["AzSearchDate"] = AzSearchDate;
                stiReport["TaSearchDate"] = TaSearchDate;

                stiReport.Render();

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
    }
}
