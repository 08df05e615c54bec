/*
 * Builds a Stimulsoft report from a template embedded in the assembly. GetFactorReportTemp reads
 * the named resource, binds it to the application's SQL connection, renders it, saves the bytes as
 * a .tmp file in the report folder and returns them. Print(string) and SetPrintParameter load
 * those bytes into a new report, set its date range, TarafHesabId, ShobehJariId, IDDorehJari and
 * RialToman variables, and render it. SetPrintParameter then opens either the preview viewer or
 * the application's print dialog, as the user's saved print settings choose. Failures go to the
 * exception handler, are logged through LogManager and are shown to the user as a message.
 */
using Arash;
using Forooshgah.Common;
using Forooshgah.ViewModel.Report;
using Newtonsoft.Json;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using IO = System.IO;
using wForm = System.Windows.Forms;

namespace Forooshgah.Reports.ReportManager
{
    public class TasviehFactorTarafHesabReport : Reports.ReportManager.ReportManager
    {
        #region properties


        private int _tarafHesabID;

        public int TarafHesabID
        {
            get { return _tarafHesabID; }
            set { _tarafHesabID = value; }
        }
        private int _codeTarafHesab;

        public int CodeTarafHesab
        {
            get { return _codeTarafHesab; }
            set { _codeTarafHesab = value; }
        }
        private string _onvanTarafHesab;

        public string OnvanTarafHesab
        {
            get { return _onvanTarafHesab; }
            set { _onvanTarafHesab = value; }
        }
        private decimal _sarjam;

        public decimal Sarjam
        {
            get { return _sarjam; }
            set { _sarjam = value; }
        }
        private decimal _jamNaghdi;

        public decimal JamNaghdi
        {
            get { return _jamNaghdi; }
            set { _jamNaghdi = value; }
        }
        private decimal _jamKartkhan;

        public decimal JamKartkhan
        {
            get { return _jamKartkhan; }
            set { _jamKartkhan = value; }
        }
        private decimal _jamBedehiNesiyeh;

        public decimal JamBedehiNesiyeh
        {
            get { return _jamBedehiNesiyeh; }
            set { _jamBedehiNesiyeh = value; }
        }
        private decimal _JamBedehiEtebari;

        public decimal JamBedehiEtebari
        {
            get { return _JamBedehiEtebari; }
            set { _JamBedehiEtebari = value; }
        }
        #endregion

        /// <summary>
        /// FromDate and ToDate must both be set before printing: calling .Value on a null date
        /// throws InvalidOperationException, which the catch blocks turn into a logged error and a
        /// message.
        /// </summary>
        DateTime? fromDate;

        public DateTime? FromDate
        {
            get { return fromDate; }
            set { fromDate = value; }
        }
        DateTime? toDate;

        public DateTime? ToDate
        {
            get { return toDate; }
            set { toDate = value; }
        }

        /// <summary>
        /// Of the two similar ID properties, only this one (tarafHesabId) is read when the report
        /// variables are set; TarafHesabID is not.
        /// </summary>
        int tarafHesabId;

        public int TarafHesabId
        {
            get { return tarafHesabId; }
            set { tarafHesabId = value; }
        }
        int shobehJariId;

        public int ShobehJariId
        {
            get { return shobehJariId; }
            set { shobehJariId = value; }
        }

        /// <summary>
        /// Only Print(string) reads this flag; SetPrintParameter takes it from App.RialToToman
        /// instead.
        /// </summary>
        bool rialToman;
        public bool RialToman
        {
            get
            {
                return rialToman;
            }

            set
            {
                rialToman = value;
            }
        }

        /// <summary>
        /// The StiReport overload hands the report to the base class's PrintAsPdf.
        /// </summary>
        public override void Print(StiReport report) => PrintAsPdf(report);

        public void Print(string reportName)
        {
            try
            {
                // The returned bytes have already been rendered once and saved as a .tmp copy;
                // they are loaded into a fresh report so that new variables can be set.
                byte[] data = this.GetFactorReportTemp(reportName);

                StiReport report = new StiReport();
                report.Load(data);
                // Adds a data source named "Connection" so the template's queries run against the
                // application's database.
                report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", Helper.DatabaseHelper.ConnectionString));

                report["AzTarikh"] = fromDate.Value;
                report["TaTarikh"] = ToDate.Value;
                report["AzTarikhPersian"] = new Arash.PersianDate(fromDate.Value).ToDateString();
                report["TaTarikhPersian"] = new Arash.PersianDate(toDate.Value).ToDateString();
                report["TarafHesabId"] = tarafHesabId;
                report["ShobehJariId"] = shobehJariId;
                report["IDDorehJari"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;
                report["RialToman"] = RialToman;
                report.Compile();
                // TarikhShamsi is the only variable in this method set after Compile; in
                // SetPrintParameter every variable is set after Compile.
                report["TarikhShamsi"] = new Arash.PersianDate(DateTime.Now).ToDateString();


                // Rendering builds the pages; this overload does not show or print them itself.
                report.Render();
            }
            catch (Exception ex)
            {
                // The handler's window is turned off only for this call and then restored, so the
                // user sees just the message below.
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = false;
                Commons.Foundation.ExceptionHandler.Handle(ex);
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = true;

                // The log ID comes from LogEnumManger for this report's exception ID. LogError is
                // async void, so the call returns before the loggers write.
                Log.Logger.LogManager.Instance.LogError(new Log.Logger.LogData(
           Common.LogEnumManger.Instance.ExceptionLogIDCreator(Common.LogExceptionID.ID_TasviehFactorTarafHesabReport),
           System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                Helper.PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }
        }

        /// <summary>
        /// Returns null when the preview viewer is shown or when anything fails, and returns the
        /// rendered report only on the print-dialog path; callers must handle null.
        /// </summary>
        public override StiReport SetPrintParameter(string reportName)
        {
            try
            {

                byte[] data = this.GetFactorReportTemp(reportName);

                StiReport report = new StiReport();
                report.Load(data);
                report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", Helper.DatabaseHelper.ConnectionString));

                // Here every variable is set after Compile, and ShobehJariId and RialToman come
                // from App rather than from this object's properties.
                report.Compile();
                report["AzTarikh"] = fromDate.Value;
                report["TaTarikh"] = toDate.Value;
                report["TarafHesabID"] = tarafHesabId;
                report["ShobehJariId"] = App.ShobehJari;
                report["IDDorehJari"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;
                report["AzTarikhPersian"] = new Arash.PersianDate(fromDate.Value).ToDateString();
                report["TaTarikhPersian"] = new Arash.PersianDate(toDate.Value).ToDateString();
                report["TarikhShamsi"] = new Arash.PersianDate(DateTime.Now).ToDateString();
                report["RialToman"] = Forooshgah.App.RialToToman;
                report.Render();
                // StiOptions is static, so hiding the Open button affects every Stimulsoft viewer
                // opened afterwards in the process.
                StiOptions.Viewer.Windows.ShowOpenButton = false;
                // The handler sends printing started from the viewer to the application's print
                // dialog.
                report.CompiledReport.Printing += CompiledReport_Printing;
                Forooshgah.UIModel.PrintSettings printSettings;
                // The session is disposed right after the read; only the printSettings reference
                // is used after this block.
                using (var sh = new Mercury.Framework.SessionHandler(readOnly: false))
                {
                    printSettings = sh.Session.GetUserSettings<Forooshgah.UIModel.PrintSettings>();
                }

                // ReportPrinter and ReportCount are not set on this branch, so the viewer's
                // Printing handler uses whatever values they already hold.
                if (printSettings.PrintPriviewReportActive)
                {

                    report.ShowWithWpf(System.Windows.Application.Current.MainWindow, true);
                    return null;
                }
                else
                {
                    ReportPrinter = printSettings.ReportPrinter;
                    // The copy count from the settings is narrowed to short for the dialog.
                    ReportCount = (short)printSettings.TedadPrintReport;
                    var service = new Forooshgah.Service.WindowDialogService();
                    var vieModel = new Forooshgah.ViewModel.Dialog.PrintViewModel(report, ReportPrinter, ReportCount);
                    service.ShowDialog("چاپ", vieModel, false, false, true, ResizeMode.CanResizeWithGrip);
                    // Focus goes back to the main window after ShowDialog returns.
                    System.Windows.Application.Current.MainWindow.Focus();
                    return report;

                }

            }
            catch (Exception ex)
            {
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = false;
                Commons.Foundation.ExceptionHandler.Handle(ex);
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = true;
                Helper.PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
                Log.Logger.LogManager.Instance.LogError(new Log.Logger.LogData(
           Common.LogEnumManger.Instance.ExceptionLogIDCreator(Common.LogExceptionID.ID_TasviehFactorTarafHesabReport),
           System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                return null;
            }



        }
        /// <summary>
        /// reportName must be the exact manifest resource name of an embedded template; otherwise
        /// no stream is returned and reading from it throws. The .tmp name replaces ".mrt" in that
        /// name, so "A.B.Report.mrt" becomes "A.B.Report.tmp" in FactorService.ReportFolder.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!IO.Directory.Exists(Service.FactorService.ReportFolder))
            {
                IO.Directory.CreateDirectory(Service.FactorService.ReportFolder);
            }
            string path = System.IO.Path.Combine(Service.FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] data = null;
            // File.Delete does nothing when the file is absent, so no existence check is needed;
            // the file is written again on every call.
            System.IO.File.Delete(path);

            {
                using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
                {

                    // The buffer is sized to the resource length so that the whole template is
                    // read into memory at once.
                    data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);



                }
                StiReport report = new StiReport();
                report.Load(data);
                report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", Helper.DatabaseHelper.ConnectionString));
                // Compiling and rendering here runs the template's queries once. The bytes saved
                // afterwards are both written to the .tmp file and returned.
                report.Compile();

                report.Render();
                data = report.SaveToByteArray();

                System.IO.File.WriteAllBytes(path, data);

                return data;


            }

        }

        /// <summary>
        /// Runs when printing starts from the compiled report in the viewer. It sets zero copies,
        /// an empty printer name and an Abort dialog result on the report, then shows the
        /// application's PrintViewModel dialog with ReportPrinter and ReportCount.
        /// </summary>
        void CompiledReport_Printing(object sender, EventArgs e)
        {
            StiReport report = sender as StiReport;
            report.PrinterSettings.Copies = 0;
            report.PrinterSettings.PrinterName = "";
            report.PrinterSettings.PrintDialogResult = wForm.DialogResult.Abort;
            var service = new Forooshgah.Service.WindowDialogService();
            var vieModel = new Forooshgah.ViewModel.Dialog.PrintViewModel(report, ReportPrinter, ReportCount);
            service.ShowDialog("چاپ", vieModel, false, false, true, ResizeMode.CanResizeWithGrip);
            // The viewer window is found by its full type name, and only the first match is
            // closed.
            foreach (Window win in Application.Current.Windows)
            {
                if (win.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    win.Close();
                    break;
                }
            }

        }

    }

}
