/*
 * Loads per-item settlement rows for a date range, optionally filtered by item and branch, and
 * exports them to Excel or renders a Stimulsoft report. SearchAsync clips the dates to the current
 * fiscal period, runs the context query and stores the result in ListTasviehBeTafkikKalaReport.
 * ExportExcel asks for a target file, then runs ExportTasviehBeTafkikKalaReportList on a
 * background task; that method calls SearchAsync itself and fills a copy of a template workbook. A
 * separate DataTemplateSelector picks row-detail templates for a Telerik grid based on the grid's
 * DataContext and the row item type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.ViewModel;
using Forooshgah.ViewModel.Common;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight.Command;
using System.Collections;
using System.IO;
using System.IO.Compression;
using Forooshgah.Log.Logger;
using Forooshgah.UIModel;
using Commons.Foundation;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Reflection;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using PublicFunctions = Forooshgah.Helper.PublicFunctions;
using Forooshgah.Reports.ReportManager;

namespace Forooshgah.ViewModel.Report
{
    public class TasviehBeTafkikKalaReportViewModel : ViewModel
    {
        /// <summary>
        /// The view is available only when PermissionHandler grants the TasviehBeTafkikKalaReport
        /// permission.
        /// </summary>
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.TasviehBeTafkikKalaReport); }
        }

        /// <summary>
        /// Holds the rows from the last SearchAsync call; the Excel export reads this list right
        /// after re-running the search.
        /// </summary>
        IList<TasviehBeTafkikKala> _listTasviehBeTafkikKalaReport;
        VahedSenfi selectedShobeh;
        DateTime fromDate;
        DateTime toDate;
        bool mainGridIsVisible;
        bool borderIsVisible;
        TasviehBeTafkikKala selectedTasviehBeTafkikKalaReport;
        Kala selectedKala;


        public TasviehBeTafkikKalaReportViewModel()
        {
            // These assignments are overwritten, because GetReportDatePeriod must assign both out
            // parameters.
            fromDate = DateTime.Now;
            toDate = DateTime.Now;

            mainGridIsVisible = true;
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            BusyContent = "در حال خواندن اطلاعات";
        }

        #region Properities

        public IList<TasviehBeTafkikKala> ListTasviehBeTafkikKalaReport
        {
            get { return _listTasviehBeTafkikKalaReport; }
            set { Set(ref _listTasviehBeTafkikKalaReport, value, "ListTasviehBeTafkikKalaReport"); }
        }

        /// <summary>
        /// شعبه
        /// </summary>
        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set { Set(ref selectedShobeh, value, "SelectedShobeh"); }

        }

        public DateTime FromDate
        {
            get { return fromDate; }
            set { Set(ref fromDate, value, "FromDate"); }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set { Set(ref toDate, value, "ToDate"); }
        }

        public bool MainGridIsVisible
        {
            get { return mainGridIsVisible; }
            set { Set(ref mainGridIsVisible, value, "MainGridIsVisible"); }
        }

        public bool BorderIsVisible
        {
            get { return borderIsVisible; }
            set { Set(ref borderIsVisible, value, "BorderIsVisible"); }
        }

        public String TarafHesabName { get; set; }

        public Kala SelectedKala
        {
            get { return selectedKala; }
            set
            {
                Set(ref selectedKala, value, "SelectedKala");
            }
        }

        /// <summary>
        /// Each read runs a new query and builds a new list of every Kala row, so every binding
        /// refresh goes back to the context.
        /// </summary>
        public List<Kala> KalaList
        {
            get { return ForooshgahContext.Kala.ToList(); }
        }

        #endregion

        #region Commands

        public FrooshgahRelayCommand PrintCommand { get; set; }

        public FrooshgahRelayCommand PrintDetailCommand { get; set; }

        public FrooshgahRelayCommand ShowDetailCommand { get; set; }
        #endregion

        #region Busy

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                Set(ref _isBusy, value, "IsBusy");
            }
        }

        private string _busyContent;

        public string BusyContent
        {
            get { return _busyContent; }
            set
            {
                Set(ref _busyContent, value, "BusyContent");
            }
        }

        #endregion

        /// <summary>
        /// گزارش قبض تسویه حساب
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            // The folder is created first so that the later File.WriteAllBytes into it cannot fail
            // on a missing directory.
            if (!Directory.Exists(FactorService.ReportFolder))
                Directory.CreateDirectory(FactorService.ReportFolder);
            // The temp file sits in ReportFolder and is named by swapping the extension, e.g.
            // "A.mrt" becomes "A.tmp"; a name without ".mrt" keeps its extension.
            string tempReportFile = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] myReportOptions = null;
            // Any earlier temp copy is removed; File.Delete does not throw when the file is
            // absent.
            File.Delete(tempReportFile);
            // reportName must match an embedded resource name exactly; otherwise
            // GetManifestResourceStream returns null and stream.Length throws.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                myReportOptions = new byte[stream.Length];
                stream.Read(myReportOptions, 0, myReportOptions.Length);
            }

            var m_Rep = new StiReport();
            m_Rep.Load(myReportOptions);

            var connectionString = DatabaseHelper.ConnectionString;
            // The report template expects a data source named "Connection", which is bound here to
            // the application's connection string before compiling.
            m_Rep.Dictionary.Databases.Add(new StiSqlDatabase("Connection", connectionString));
            m_Rep.Compile();
            m_Rep.Render();
            // The buffer is reused: it now holds the rendered report rather than the template, and
            // this rendered copy is both saved to the temp file and returned.
            myReportOptions = m_Rep.SaveToByteArray();
            File.WriteAllBytes(tempReportFile, myReportOptions);
            return myReportOptions;
        }

        private PaymentListViewModel _paymentContent;
        public PaymentListViewModel PaymentContent
        {
            get { return _paymentContent; }
            set
            {
                Set(ref _paymentContent, value, "PaymentContent");
            }
        }

        /// <summary>
        /// Runs synchronously. It reads the current fiscal period twice, and throws if no DorehMali
        /// row matches DorehMaliJari or its dates are null.
        /// </summary>
        public void SearchAsync()
        {
            var tarikhShoroDoremali =
              ForooshgahContext.DorehMali.FirstOrDefault(
                  dorehMali => dorehMali.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari).TarikhShoro.Value;
            var tarikhPayanDoremali =
               ForooshgahContext.DorehMali.FirstOrDefault(
                   dorehMali => dorehMali.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari).TarikhPayan.Value;

            // Dates outside the period are clamped through the property setters, so the view sees
            // the change. E.g. with a 1 Jan–31 Dec period, a FromDate in the previous November
            // becomes 1 Jan.
            if (FromDate < tarikhShoroDoremali)
            {
                FromDate = tarikhShoroDoremali;
            }

            if (ToDate > tarikhPayanDoremali)
            {
                ToDate = tarikhPayanDoremali;
            }

           // -1 is passed when no item is chosen. A branch set in App.ShobehJari takes precedence
           // over SelectedShobeh; -1 is sent only when neither is set. ToList materializes the
           // result before it is assigned.
           ListTasviehBeTafkikKalaReport = ForooshgahContext.TasviehBeTafkikKala(FromDate, ToDate, selectedKala == null ? -1 : selectedKala.ID, App.ShobehJari != -1 ? App.ShobehJari : (SelectedShobeh == null ? -1 : SelectedShobeh.ID)).ToList()
                ;
        }

        /// <summary>
        /// This is async void, so callers cannot await it. All failures are caught here and shown
        /// to the user. Nothing happens unless the dialog returns OK.
        /// </summary>
        public async void ExportExcel()
        {
            var exportExcelViewModel = new ExportExcelViewModel();
            var exportDialogService = new WindowDialogService();
            var result = exportDialogService.ShowDialog("خروجی اکسل", exportExcelViewModel, false, true, true, System.Windows.ResizeMode.CanResizeWithGrip, System.Windows.WindowState.Normal);

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    BusyContent = "در حال ساخت فایل اکسل";
                    IsBusy = true;
                    // The export, including its SearchAsync call and the property updates it
                    // makes, runs on a thread-pool thread.
                    await Task.Run(() => ExportTasviehBeTafkikKalaReportList(exportExcelViewModel.ExportFileText));
                    IsBusy = false;
                    PersianRadWindow.SuccessfulSaveMessage();
                }
                catch (ApplicationException ex)
                {
                    IsBusy = false;
                    PersianRadWindow.Error(ex.Message);
                    LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_TasviehBeTafkikKalaReportViewModel), MethodInfo.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                }
                catch (Exception exc1)
                {
                    IsBusy = false;
                    PersianRadWindow.Error("مشکلی در ایجاد فایل اکسل به وجود آمده است");
                    // The handler's own window is turned off while it processes the error, because
                    // a message was already shown, and is turned back on afterward.
                    ExceptionHandler.ShowExceptionWindow = false;
                    ExceptionHandler.Handle(exc1);
                    ExceptionHandler.ShowExceptionWindow = true;
                    LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_TasviehBeTafkikKalaReportViewModel), MethodInfo.GetCurrentMethod().Name, exc1.Message, exc1.StackTrace));
                }
            }
        }

        /// <summary>
        /// The sample workbook is looked up by a relative path, so it must be in the process's
        /// current directory. A failure to copy it is rethrown as ApplicationException so
        /// ExportExcel shows that message.
        /// </summary>
        public void ExportTasviehBeTafkikKalaReportList(string destinationFile)
        {
            var sampleFile = "TasviehBeTafkikKalaReportSampleFile.xlsx";
            if (!File.Exists(sampleFile))
                throw new ApplicationException("نمونه فایل یافت نشد");
            try
            {
                // Overwrite is true, so an existing destination file is replaced by the unmodified
                // template.
                File.Copy(sampleFile, destinationFile, true);
            }
            catch (Exception exc)
            {
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_TarafHesabListViewModel), MethodInfo.GetCurrentMethod().Name, exc.Message, exc.StackTrace));
                throw new ApplicationException("امکان ساخت فایل در مسیر انتخاب شده وجود ندارد");
            }
            // The copied file is read into memory and its stream is closed before the same path is
            // overwritten at the end.
            using (var exportPackage = new ExcelPackage())
            {
                using (var exportFile = File.OpenRead(destinationFile))
                {
                    exportPackage.Load(exportFile);
                }
                var worksheet = exportPackage.Workbook.Worksheets.First();


                // Removes 20 rows starting at row 2 and shifts the rest up, which keeps the header
                // in row 1.
                worksheet.DeleteRow(2, 20, true);
                //Search


                SearchAsync();

                var tasviehBeTafkikKalaReportList = ListTasviehBeTafkikKalaReport.ToList();

                worksheet.InsertRow(2, tasviehBeTafkikKalaReportList.Count);
                // With no rows nothing is written back, and the destination stays a plain copy of
                // the template.
                if (tasviehBeTafkikKalaReportList.Count > 0)
                {
                    const int columnCount = 12;
                    for (var i = 0; i < tasviehBeTafkikKalaReportList.Count; i++)
                    {
                        // Row i goes to sheet row i + 2, with twelve fixed columns. E.g. three
                        // results fill rows 2–4, columns 1–12.
                        worksheet.Cells[i + 2, 1].Value = tasviehBeTafkikKalaReportList[i].Code;
                        worksheet.Cells[i + 2, 2].Value = tasviehBeTafkikKalaReportList[i].Onvan;
                        worksheet.Cells[i + 2, 3].Value = tasviehBeTafkikKalaReportList[i].JamMeghdar;
                        worksheet.Cells[i + 2, 4].Value = tasviehBeTafkikKalaReportList[i].JamKol;
                        worksheet.Cells[i + 2, 5].Value = tasviehBeTafkikKalaReportList[i].MablaghTasviehEtebari;
                        worksheet.Cells[i + 2, 6].Value = tasviehBeTafkikKalaReportList[i].MablaghTasviehNaghdi;
                        worksheet.Cells[i + 2, 7].Value = tasviehBeTafkikKalaReportList[i].MablaghBedehiEtebari;
                        worksheet.Cells[i + 2, 8].Value = tasviehBeTafkikKalaReportList[i].MablaghTasviehKartkhan;


                        worksheet.Cells[i + 2, 9].Value = tasviehBeTafkikKalaReportList[i].MeghdarTasviehEtebari;
                        worksheet.Cells[i + 2, 10].Value = tasviehBeTafkikKalaReportList[i].MeghdarTasviehNaghdi;
                        worksheet.Cells[i + 2, 11].Value = tasviehBeTafkikKalaReportList[i].MeghdarBedehiEtebari;
                        worksheet.Cells[i + 2, 12].Value = tasviehBeTafkikKalaReportList[i].MeghdarTasviehKartKhan;
                    }
                    // Thin borders cover exactly the filled block, rows 2 to Count + 1 and columns
                    // 1 to columnCount.
                    worksheet.Cells[2, 1, tasviehBeTafkikKalaReportList.Count + 1, columnCount].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                    worksheet.Cells[2, 1, tasviehBeTafkikKalaReportList.Count + 1, columnCount].Style.Border.Left.Style = ExcelBorderStyle.Thin;
                    worksheet.Cells[2, 1, tasviehBeTafkikKalaReportList.Count + 1, columnCount].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                    worksheet.Cells[2, 1, tasviehBeTafkikKalaReportList.Count + 1, columnCount].Style.Border.Top.Style = ExcelBorderStyle.Thin;

                    File.WriteAllBytes(destinationFile, exportPackage.GetAsByteArray());
                }
            }
        }
    }

    /// <summary>
    /// Chooses the detail template for a Telerik grid row from the DataContext of the grid that
    /// owns the row. container must be a GridViewRowItem, or the casts throw.
    /// </summary>
    class RowFactorDetailTemplateSelector : DataTemplateSelector
    {
        int loadedCount;
        int allCount;
        int tarafHesabId;
        string hesabBanki;
        public DataTemplate FactorDataTemplate { get; set; }
        public DataTemplate PaymentDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Grids bound to KholasehMoroorGardeshMaliHesabBanki get no template at all.
            if (((FrameworkElement)((Telerik.Windows.Controls.GridView.GridViewRowItem)container).GridViewDataControl).DataContext is KholasehMoroorGardeshMaliHesabBanki)
            {
                return null;
            }

            else
            {
                // Any other grid DataContext must be a TasviehFactorTarafHesabViewModel, or this
                // cast throws InvalidCastException.
                TasviehFactorTarafHesabViewModel viewModel =
                    (TasviehFactorTarafHesabViewModel)
                        ((FrameworkElement)((Telerik.Windows.Controls.GridView.GridViewRowItem)container).GridViewDataControl).DataContext;

                if (item is TasviehFactorTarafHesabReport)
                {
                    // Settlement report rows use the factor template.
                    return FactorDataTemplate;
                }
            }

            // Items that are not TasviehFactorTarafHesabReport fall back to the base selector.
            return base.SelectTemplate(item, container);
        }
    }
}
