/*
 * Renders a Stimulsoft report for a date range with a RialToman flag. GetFactorReportTemp turns an
 * embedded .mrt resource into compiled, rendered report bytes and leaves a .tmp copy in the report
 * folder. SetPrintParameter loads those bytes into a new report, assigns FromDate, ToDate and
 * RialToman, renders it and returns it without previewing or printing. A failure is logged, shown
 * to the user as an error dialog and turned into a null result.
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
using Mercury.Framework;
using Forooshgah.UIModel;
using Stimulsoft.Report.Export;
using System.Drawing.Printing;
using Spire.Pdf;
using PdfPageOrientation = Spire.Pdf.PdfPageOrientation;
using PdfPageSize = Spire.Pdf.PdfPageSize;
using Size = System.Drawing.Size;

namespace Forooshgah.Reports.ReportManager
{
    public class MoroorGardeshMaliHesabBankiReport : ReportManager
    {
        private bool rialToman;
        private DateTime? fromDate;
        private DateTime? toDate;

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

        public override void Print(StiReport report)
        {

        }

        /// <summary>
        /// The .tmp name comes from replacing ".mrt" in the resource name, so "A.B.Report.mrt" is
        /// written as "A.B.Report.tmp" in FactorService.ReportFolder. The folder is created first
        /// because File.Delete needs it, although it ignores a missing file.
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
            // A resource name that does not match returns a null stream, and the Length access
            // throws.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                fileContents = new byte[stream.Length];
                stream.Read(fileContents, 0, fileContents.Length);
            }

            StiReport stimulsoftReport = new StiReport();
            stimulsoftReport.Load(fileContents);
            stimulsoftReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            // The template is compiled and rendered once here. The serialized result is what
            // SetPrintParameter loads and renders again.
            stimulsoftReport.Compile();
            stimulsoftReport.Render();
            fileContents = stimulsoftReport.SaveToByteArray();
            File.WriteAllBytes(tempFileName, fileContents);
            return fileContents;
        }

        /// <summary>
        /// FromDate and ToDate must be set before the call. A null value throws inside the try, and
        /// the method returns null.
        /// </summary>
        public override StiReport SetPrintParameter(string reportName)
        {
            try
            {
                byte[] reportTemp = GetFactorReportTemp(reportName);
                StiReport stiReport = new StiReport();

                stiReport.Load(reportTemp);
                stiReport.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));

                stiReport["AzTarikh"] = FromDate.Value;
                stiReport["TaTarikh"] = ToDate.Value;

                // AzTarikh and TaTarikh are assigned on the template before Compile, while
                // RialToman is assigned on the compiled instance afterwards. Render uses both.
                stiReport.Compile();

                stiReport["RialToman"] = RialToman;
                stiReport.Render();

                return stiReport;
            }
            catch (Exception ex)
            {
                // Exception handling runs with its own window suppressed, and the flag is then set
                // back to true, so the error dialog below is the only thing the user sees.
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
