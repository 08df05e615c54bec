/*
 * Runs a report screen that lists summary rows per TarafHesab for a date range and branch, lets
 * the user drill down into one account's detail rows and then into a single document, and prints
 * or exports to Excel what is shown. A search runs the two context queries off the UI thread and
 * caches the full detail list. ShowDetailAction filters that cache for one account, and
 * ShowSanadDetailAction loads either payment rows or goods rows for one document. A group of
 * visibility flags selects which of the three views is on screen, and printing picks the main
 * report or the per-account report from those same flags. Selecting a fiscal period in the main
 * window reloads the dates and runs the search again.
 */
using Arash;
using Arvin.Model;
using Commons.Reactive;
using Commons.Foundation;
using Forooshgah.Common;
using Forooshgah.ViewModel.Common;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Mercury.Framework;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Input;
using Application = System.Windows.Application;

namespace Forooshgah.ViewModel.Report
{
    public class TasviehFactorTarafHesabViewModel : ViewModel
    {
        #region Properties
        /// <summary>
        /// Bound to the main grid. SearchAsync replaces it with null when the query returns a
        /// single null row, so bindings and the Excel export can see null here.
        /// </summary>
        private IList<ListTasviehFactorTarafHesab> _listTasviehFactorTarafHesab;
        /// <summary>
        /// Backs the bound TasviehFactorTarafHesabDetail property. After ShowDetailAction it holds
        /// only the rows of the selected account, not the whole search result.
        /// </summary>
        private IList<TasviehFactorTarafHesabDetail> _tasviehFactorTarafHesabDetail;
        private List<RadifSanadDaryaftPardakht> _daryaftPardakhtDetailItems;
        private List<RadifSanadKalaDarMoroorGardeshMaliTarafHesab> _factorDetailItems;

        private DateTime fromDate;
        private DateTime toDate;
        /// <summary>
        /// The view flags below describe three screen states. In the main list, only
        /// MainGridIsVisible is set. In the account detail, DetailGridIsVisible and BorderIsVisible
        /// are set. In the document detail, the return button is shown with one of the factor or
        /// payment grids.
        /// </summary>
        private bool returnToDetailListButtonIsVisible;
        private bool mainGridIsVisible;
        private bool detailGridIsVisible;
        private bool borderIsVisible;
        private bool detailFactorGridIsVisible;
        private bool detailDaryaftPardakhtGridIsVisible;
        private string detailGridTitle;
        /// <summary>
        /// The row last opened by ShowDetailAction. PrintTasviehFactorTarafHesabAction reuses it to
        /// print the per-account report while a detail view is open.
        /// </summary>
        private ListTasviehFactorTarafHesab selectedTarafHesabSooratMali;
        private TarafHesabBirooni selectedTarafHesab;
        private bool _isBusy;
        private string _busyContent;
        private PaymentListViewModel _paymentContent;
        private string reportPrinter;
        private short reportCount;
        private VahedSenfi selectedShobeh;
        /// <summary>
        /// Unfiltered copy of the detail rows from the last search. ShowDetailAction filters this
        /// copy each time, so switching accounts never narrows an already narrowed list.
        /// </summary>
        private IList<TasviehFactorTarafHesabDetail> tasviehFactorTarafHesabDetail;
       
        /// <summary>
        /// Gates the screen on the ListTasviehFactorTarafHesab permission through
        /// PermissionHandler.
        /// </summary>
        public override bool HasPermission
        {
            get
            {
                return PermissionHandler.HasPermission(Permissions.ListTasviehFactorTarafHesab);
            }
        }

        public TasviehFactorTarafHesabViewModel()
        {
            PrintCommand = new FrooshgahRelayCommand(PrintTasviehFactorTarafHesabAction);
            SearchCommand = new FrooshgahRelayCommand(SearchOnTasviehFactorTarafHesabAction);
            PrintFactorCommand = new FrooshgahRelayCommand(PrintFactorMoroorGardeshMaliTarafHesabAction);
            PrintDetailCommand = new FrooshgahRelayCommand(PrintDetailMoroorGardeshMaliTarafHesabAction);
            ShowDetailCommand = new FrooshgahRelayCommand(ShowDetailAction);
            ShowSanadDetailCommand = new FrooshgahRelayCommand(ShowSanadDetailAction);
            ReturnToMainListCommand = new FrooshgahRelayCommand(ReturnToMainListAction);
            // Subscribes to a static event on MainWindowViewModel, so every fiscal period
            // selection reruns this screen's search through SelectDoreMaliAction.
            MainWindowViewModel.DoreMaliSelected += SelectDoreMaliAction;

            fromDate = DateTime.Now;
            toDate = DateTime.Now;
            mainGridIsVisible = true;
            detailGridIsVisible = false;
            returnToDetailListButtonIsVisible = false;

            // Overwrites the DateTime.Now defaults with the report period from PublicFunctions. It
            // writes the fields directly, so no change notification is raised here.
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            this.BusyContent = "در حال خواندن اطلاعات";
        }

        /// <summary>
        /// Writes the date fields through out parameters, which skips the Set notifications. That
        /// is why FromDate and ToDate are raised by hand before the search runs with the new range.
        /// </summary>
        private void SelectDoreMaliAction(DorehMali obj)
        {
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            RaisePropertyChanged("FromDate");
            RaisePropertyChanged("ToDate");
            SearchOnTasviehFactorTarafHesabAction();
        }  

        public FrooshgahRelayCommand PrintFactorCommand { get; set; }

        /// <summary>
        /// Mapped to Ctrl+P. It delegates entirely to FactorService.PrintFactor(false), and the
        /// command argument is ignored.
        /// </summary>
        [KeyMapping(Key.P, ModifierKeys.Control)]
        public void PrintFactorMoroorGardeshMaliTarafHesabAction(Object obj)
        {
            Forooshgah.Service.FactorService service = new FactorService();
            
            service.PrintFactor(false);

        }

        public bool CanPrintFactor(object obj)
        {

            return true;

        }

        #region Collections

        public IList<ListTasviehFactorTarafHesab> ListTasviehFactorTarafHesab
        {
            get { return _listTasviehFactorTarafHesab; }
            set { Set(() => ListTasviehFactorTarafHesab, ref _listTasviehFactorTarafHesab, value); }
        }

        public IList<TasviehFactorTarafHesabDetail> TasviehFactorTarafHesabDetail
        {
            get { return _tasviehFactorTarafHesabDetail; }
            set { Set(() => TasviehFactorTarafHesabDetail, ref _tasviehFactorTarafHesabDetail, value); }
        }

        public List<RadifSanadDaryaftPardakht> DaryaftPardakhtDetailItems
        {
            get { return _daryaftPardakhtDetailItems; }
            set { Set(() => DaryaftPardakhtDetailItems, ref _daryaftPardakhtDetailItems, value); }
        }

        public List<RadifSanadKalaDarMoroorGardeshMaliTarafHesab> FactorDetailItems
        {
            get { return _factorDetailItems; }
            set { Set(() => FactorDetailItems, ref _factorDetailItems, value); }
        }

        #endregion

        #region Properties

        public DateTime FromDate
        {
            get { return fromDate; }
            set { Set(() => FromDate, ref fromDate, value); }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set { Set(() => ToDate, ref toDate, value); }
        }

        public bool ReturnToDetailListButtonIsVisible
        {
            get { return returnToDetailListButtonIsVisible; }
            set { Set(() => ReturnToDetailListButtonIsVisible, ref returnToDetailListButtonIsVisible, value); }
        }

        public bool MainGridIsVisible
        {
            get { return mainGridIsVisible; }
            set { Set(() => MainGridIsVisible, ref mainGridIsVisible, value); }
        }

        public bool DetailGridIsVisible
        {
            get { return detailGridIsVisible; }
            set { Set(() => DetailGridIsVisible, ref detailGridIsVisible, value); }
        }

        public bool BorderIsVisible
        {
            get { return borderIsVisible; }
            set { Set(() => BorderIsVisible, ref borderIsVisible, value); }
        }

        public bool DetailFactorGridIsVisible
        {
            get { return detailFactorGridIsVisible; }
            set { Set(() => DetailFactorGridIsVisible, ref detailFactorGridIsVisible, value); }
        }

        public bool DetailDaryaftPardakhtGridIsVisible
        {
            get { return detailDaryaftPardakhtGridIsVisible; }
            set { Set(() => DetailDaryaftPardakhtGridIsVisible, ref detailDaryaftPardakhtGridIsVisible, value); }
        }

        public string DetailGridTitle
        {
            get { return detailGridTitle; }
            set { Set(() => DetailGridTitle, ref detailGridTitle, value); }
        }

        public string TarafHesabName { get; set; }
        public TarafHesabBirooni SelectedTarafHesab
        {
            get { return selectedTarafHesab; }
            set { Set(() => SelectedTarafHesab, ref selectedTarafHesab, value); }
        }

        /// <summary>
        /// Re-queries ForooshgahContext on every read and returns a new list each time, so each
        /// binding refresh reads the store again.
        /// </summary>
        public List<TarafHesabBirooni> TarafHesabList
        {
            get { return ForooshgahContext.TarafHesabBirooni.ToList(); }
        }

        #endregion

        #region Commands

        public FrooshgahRelayCommand PrintCommand { get; set; }

        public FrooshgahRelayCommand PrintDetailCommand { get; set; }

        public FrooshgahRelayCommand ShowDetailCommand { get; set; }

        public FrooshgahRelayCommand ShowSanadDetailCommand { get; set; }

        public FrooshgahRelayCommand ReturnToMainListCommand { get; set; }

        /// <summary>
        /// Goes back to the main list. The inner factor and payment flags are left as they were,
        /// and the next drill-down sets them again.
        /// </summary>
        private void ReturnToMainListAction(Object obj)
        {
            this.MainGridIsVisible = true;
            this.DetailGridIsVisible = false;
            this.BorderIsVisible = false;
        }

        /// <summary>
        /// Restores the account detail view from a document detail view. It hides both document
        /// grids and the return button, while keeping the detail grid and border visible.
        /// </summary>
        private void ReturnToDetailListAction(Object obj)
        {
            this.MainGridIsVisible = false;
            this.DetailGridIsVisible = true;
            this.BorderIsVisible = true;
            this.DetailFactorGridIsVisible = false;
            this.DetailDaryaftPardakhtGridIsVisible = false;
            this.ReturnToDetailListButtonIsVisible = false;
        }
        #endregion

        #region BusyIndicator

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(() => IsBusy, ref _isBusy, value); }
        }

        public string BusyContent
        {
            get { return _busyContent; }
            set { Set(() => BusyContent, ref _busyContent, value); }
        }

        #endregion

        /// <summary>
        /// Loads an embedded Stimulsoft template by manifest resource name, binds it to the
        /// application's SQL connection under the name "Connection", compiles and renders it, and
        /// then returns the rendered bytes. A copy is also saved under FactorService.ReportFolder,
        /// with every ".mrt" in the name replaced by ".tmp". For example,
        /// "Forooshgah.Reports.MoroorGardeshMaliTarafHesabkhas.mrt" is written as
        /// "Forooshgah.Reports.MoroorGardeshMaliTarafHesabkhas.tmp".
        /// </summary>
        public byte[] GetFactorReportTemp(String reportName)
        {
            if (!Directory.Exists(Forooshgah.Service.FactorService.ReportFolder))
            {
                Directory.CreateDirectory(Forooshgah.Service.FactorService.ReportFolder);
            }
            string reportPath = Path.Combine(Forooshgah.Service.FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] MainDataFile = null;

            // Removes any file left by an earlier call before the new bytes are written.
            // File.Delete does not throw when the file is absent.
            File.Delete(reportPath);

            using (Stream templateStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                MainDataFile = new byte[templateStream.Length];
                // Sizes the buffer from the resource length and fills it with a single Read call.
                templateStream.Read(MainDataFile, 0, MainDataFile.Length);
            }

            StiReport report = new StiReport();
            report.Load(MainDataFile);
            report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();

            MainDataFile = report.SaveToByteArray();

            File.WriteAllBytes(reportPath, MainDataFile);

            return MainDataFile;

        }

        /// <summary>
        /// Opens the account detail view for the clicked summary row. The title is built as Nam, a
        /// space, then NamKhanevadegi, and the detail grid gets only the cached rows whose
        /// TarafHesabID matches the row.
        /// </summary>
        private void ShowDetailAction(Object obj)
        {

            IsBusy = true;

            this.BorderIsVisible = true;
            this.MainGridIsVisible = false;
            this.DetailGridIsVisible = true;
            this.DetailFactorGridIsVisible = false;
            this.DetailDaryaftPardakhtGridIsVisible = false;
            this.ReturnToDetailListButtonIsVisible = false;
            this.selectedTarafHesabSooratMali = (ListTasviehFactorTarafHesab)obj;
            this.DetailGridTitle = (selectedTarafHesabSooratMali?.Nam + " " + selectedTarafHesabSooratMali?.NamKhanevadegi).ToString();
            this.TasviehFactorTarafHesabDetail = tasviehFactorTarafHesabDetail.Where(radif => radif.TarafHesabID == this.selectedTarafHesabSooratMali.TarafHesabID).ToList();
            IsBusy = false;
        }

        /// <summary>
        /// Opens one document from the detail grid. When IsDaryaftPardakht is true, the payment
        /// rows are loaded. When it is false or null, the goods rows are loaded through the context
        /// function for that SanadID.
        /// </summary>
        private void ShowSanadDetailAction(Object obj)
        {
            IsBusy = true;
            this.MainGridIsVisible = false;
            this.DetailGridIsVisible = false;
            this.ReturnToDetailListButtonIsVisible = true;
            var sanad = (MoroorGardeshMaliTarafHesab)obj;
            if (sanad.IsDaryaftPardakht ?? false)
            {
                // The PaymentListViewModel is created once, with an empty list and
                // PaymentKind.Daryaft. Later documents only replace its
                // RadifSanadDaryaftPardakhtList, so the same child view model is reused.
                if (_paymentContent == null)
                    this.PaymentContent = new PaymentListViewModel(new EList<RadifSanadDaryaftPardakht>(),
                    PaymentKind.Daryaft);
                // Takes the rows of every SanadDaryaftPardakht whose ID equals the document's
                // SanadID, flattened into one EList.
                var radif = ForooshgahContext.SanadDaryaftPardakht
                    .Where(x => x.ID == sanad.SanadID).SelectMany(x => x.Radifha).ToEList();
                this.PaymentContent.RadifSanadDaryaftPardakhtList = radif;
                this.DetailFactorGridIsVisible = false;
                this.DetailDaryaftPardakhtGridIsVisible = true;
            }
            else
            {
                this.FactorDetailItems = ForooshgahContext.RadifSanadKalaDarMoroorGardeshMaliTarafHesab(sanad.SanadID).ToList();
                this.DetailFactorGridIsVisible = true;
                this.DetailDaryaftPardakhtGridIsVisible = false;
            }
            IsBusy = false;
        }

        public PaymentListViewModel PaymentContent
        {
            get { return _paymentContent; }
            set { Set(() => PaymentContent, ref _paymentContent, value); }
        }

        /// <summary>
        /// Prints the per-account report. The argument may be either a ListTasviehFactorTarafHesab
        /// or a KholasehMoroorGardeshMaliTarafHesab, and only its TarafHesabID is read. A null
        /// argument prints nothing.
        /// </summary>
        private void PrintDetailMoroorGardeshMaliTarafHesabAction(Object obj)
        {
            try
            {
                if (obj != null)
                {
                    // The bytes from GetFactorReportTemp are loaded into a new report, which is
                    // connected and compiled again. The variables below are set only after
                    // Compile, since they are assigned on the compiled report.
                    byte[] MainDataFile = GetFactorReportTemp("Forooshgah.Reports.MoroorGardeshMaliTarafHesabkhas.mrt");

                    StiReport report = new StiReport();
                    report.Load(MainDataFile);
                    report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                    report.Compile();

                    report["RialToman"] = App.RialToToman;
                    report["AzTarikh"] = fromDate;
                    report["TaTarikh"] = toDate;
                    report["DorehMaliJariId"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;
                    report["TarafHesabID"] = obj is ListTasviehFactorTarafHesab ? ((ListTasviehFactorTarafHesab)obj).TarafHesabID : (obj as KholasehMoroorGardeshMaliTarafHesab).TarafHesabID;
                    // Branch selection: App.ShobehJari is used unless it is -1. Otherwise the ID
                    // of SelectedShobeh is used, or -1 when none is chosen. For example,
                    // ShobehJari -1 with a selected branch of ID 4 gives 4, and ShobehJari 2 gives
                    // 2 whatever is selected.
                    report["ShobehJariId"] = (App.ShobehJari != -1 ? App.ShobehJari : (object)this.SelectedShobeh != null ? this.SelectedShobeh.ID : -1);
                    report["AzTarikhPersian"] = new PersianDate(fromDate).ToDateString();
                    report["TaTarikhPersian"] = new PersianDate(toDate).ToDateString();


                    Forooshgah.UIModel.PrintSettings printSetting = null;
                    // User print settings are read inside a SessionHandler scope that is disposed
                    // right after the read.
                    using (SessionHandler session = new SessionHandler())
                    {
                        printSetting =
                            session.Session.GetUserSettings<Forooshgah.UIModel.PrintSettings>(
                                null);
                    }
                    // With preview enabled, the report opens in the WPF viewer over the main
                    // window, and the method returns before the printer dialog is used.
                    if (printSetting.PrintPriviewReportActive == true)
                    {
                        report.ShowWithWpf(Application.Current.MainWindow, true);
                        return;
                    }
                    else
                    {
                        report.Render();
                    }
                    ReportPrinter = printSetting.ReportPrinter;
                    // The copy count from the settings is narrowed to short before it is passed to
                    // PrintViewModel.
                    ReportCount = (short)printSetting.TedadPrintReport;
                    WindowDialogService dialog = new WindowDialogService();
                    PrintViewModel vmReport = new PrintViewModel(report, ReportPrinter, ReportCount);
                    dialog.ShowDialog("چاپ", vmReport, resizeMode: ResizeMode.CanResizeWithGrip);
                    System.Windows.Application.Current.MainWindow.Focus();

                }

            }
            catch (Exception exp)
            {
                // The generic exception window is switched off only around Handle, so the error is
                // still processed but the user sees just the printer message below. The flag is
                // then turned back on for other callers.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(exp);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
                return;
            }
        }

        #region Print

        /// <summary>
        /// Holds the printer name and copy count last read from the user print settings. These
        /// setters raise no change notification.
        /// </summary>
        public string ReportPrinter
        {
            get { return reportPrinter; }
            set { reportPrinter = value; }
        }

        public short ReportCount
        {
            get { return reportCount; }
            set { reportCount = value; }
        }
        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set { Set(() => SelectedShobeh, ref selectedShobeh, value); }
        }

        /// <summary>
        /// Prints according to the current view. While the account detail or a document detail is
        /// open, it prints the per-account report for the row last opened. Otherwise it prints the
        /// main list through PrintService.
        /// </summary>
        private void PrintTasviehFactorTarafHesabAction(Object obj)
        {
            if (DetailGridIsVisible || ReturnToDetailListButtonIsVisible)
            {
                if (selectedTarafHesabSooratMali != null)
                {
                    PrintDetailMoroorGardeshMaliTarafHesabAction(selectedTarafHesabSooratMali);
                }
            }
            else
            {
                IPrintService service = new PrintService();
                Dictionary<String, object> parameters = new Dictionary<string, object>();
                parameters.Add(ReportVariables.TasviehFactorTarafHesab_fromDate.ToString(), fromDate);
                parameters.Add(ReportVariables.TasviehFactorTarafHesab_toDate.ToString(), ToDate);
                parameters.Add(ReportVariables.TasviehFactorTarafHesab_shobehJariId.ToString(), (App.ShobehJari != -1 ? App.ShobehJari : (object)this.SelectedShobeh != null ? this.SelectedShobeh.ID : -1));
                // With no account selected, -1 is passed as the account parameter, the same value
                // SearchAsync passes for no account.
                if (selectedTarafHesab == null)
                {
                    parameters.Add(ReportVariables.TasviehFactorTarafHesab_tarafHesabId.ToString(), -1);
                }
                else
                {
                    parameters.Add(ReportVariables.TasviehFactorTarafHesab_tarafHesabId.ToString(), selectedTarafHesab.ID);
                }

                service.Print(ReportType.TasviehFactorTarafHesab, parameters);
            }
        }
        #endregion

        #region Search

        public FrooshgahRelayCommand SearchCommand { get; set; }

        /// <summary>
        /// Runs on a worker thread from SearchOnTasviehFactorTarafHesabAction. It reads the start
        /// and end of the current fiscal period and clamps the range to them before querying. For
        /// example, a FromDate a month before the period start is moved to the start, and a ToDate
        /// inside the period is kept.
        /// </summary>
        public void SearchAsync()
        {
            DateTime localTarikhShoroDorehMali = (ForooshgahContext.DorehMali
                       .FirstOrDefault(dorehMali => dorehMali.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari)
                       .TarikhShoro).Value;
            DateTime localTarikhPayanDorehMali = (ForooshgahContext.DorehMali
                    .FirstOrDefault(dorehMali => dorehMali.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari)
                    .TarikhPayan).Value;

            if (FromDate < localTarikhShoroDorehMali)
            {
                FromDate = localTarikhShoroDorehMali;
            }

            if (ToDate > localTarikhPayanDorehMali)
            {
                ToDate = localTarikhPayanDorehMali;
            }
            // The account and branch arguments follow the same -1 convention as printing, so the
            // query results match what the print parameters ask for.
            ListTasviehFactorTarafHesab = ForooshgahContext.ListTasviehFactorTarafHesab(
                    FromDate,
                    ToDate,
                    this.selectedTarafHesab == null ? -1 : this.selectedTarafHesab.ID,
                    (App.ShobehJari != -1 ? App.ShobehJari : (object)this.SelectedShobeh != null ? this.SelectedShobeh.ID : -1)
                ).ToList();

            // A result made of exactly one null element is treated as no data, and the bound list
            // is set to null.
            if (this.ListTasviehFactorTarafHesab.Count == 1 && this.ListTasviehFactorTarafHesab[0] == null)
            {
                this.ListTasviehFactorTarafHesab = null;
            }

            TasviehFactorTarafHesabDetail = ForooshgahContext.TasviehFactorTarafHesabDetail(
                FromDate,
                ToDate,
                this.selectedTarafHesab == null ? -1 : this.selectedTarafHesab.ID,
                (App.ShobehJari != -1 ? App.ShobehJari : (object)this.SelectedShobeh != null ? this.SelectedShobeh.ID : -1));


            // Keeps the full result in the private cache, so later calls to ShowDetailAction can
            // filter from it while the bound property is narrowed.
            this.tasviehFactorTarafHesabDetail = this.TasviehFactorTarafHesabDetail;
        }

        /// <summary>
        /// Runs the search on the thread pool, then goes back to the main list after the await. A
        /// new search therefore always ends on the main view.
        /// </summary>
        private async void SearchOnTasviehFactorTarafHesabAction(Object obj = null)
        {
            IsBusy = true;

            await System.Threading.Tasks.Task.Run(new Action(delegate
          {
              this.SearchAsync();
          }));

            ReturnToMainListAction(null);


            IsBusy = false;
        }

        #endregion

        /// <summary>
        /// Asks for a destination through ExportExcelViewModel and exports only on DialogResult.OK.
        /// The export runs on the thread pool while the busy indicator shows a second message.
        /// </summary>
        public async void ExportExcel()
        {
            var dialogViewModel = new ExportExcelViewModel();
            var service = new WindowDialogService();
            var dialogResult = service.ShowDialog("خروجی اکسل", dialogViewModel, false, true, true, ResizeMode.CanResizeWithGrip);
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    BusyContent = "در حال ساخت فایل اکسل";
                    IsBusy = true;
                    await System.Threading.Tasks.Task.Run(new Action(delegate
                    {
                        this.ExportTasviehFactorTarafHesabList(dialogViewModel.ExportFileText);
                    }));
                    IsBusy = false;
                    PersianRadWindow.SuccessfulSaveMessage();

                }
                catch (ApplicationException exp)
                {
                    IsBusy = false;
                    PersianRadWindow.Error(exp.Message);
                    Forooshgah.Log.Logger.LogManager.Instance.LogError(new Forooshgah.Log.Logger.LogData(Forooshgah.Common.LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_TasviehFactorTarafHesabListReprotViewModel),
                        System.Reflection.MethodBase.GetCurrentMethod().Name, exp.Message, exp.StackTrace));
                }
                catch (Exception exp)
                {
                    IsBusy = false;
                    PersianRadWindow.Error("مشکلی در ایجاد فایل اکسل به وجود آمده است");
                    ExceptionHandler.ShowExceptionWindow = false;
                    ExceptionHandler.Handle(exp);
                    ExceptionHandler.ShowExceptionWindow = true;
                    Forooshgah.Log.Logger.LogManager.Instance.LogError(new Forooshgah.Log.Logger.LogData(Forooshgah.Common.LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_TasviehFactorTarafHesabListReprotViewModel),
                        System.Reflection.MethodBase.GetCurrentMethod().Name, exp.Message, exp.StackTrace));
                }
            }
        }


        /// <summary>
        /// Builds the workbook from the template TasviehFactorTarafHesabSampleFile.xlsx, resolved
        /// against the current working directory. The template is copied over the destination, then
        /// the copy is reopened, filled from ListTasviehFactorTarafHesab, and written back in
        /// place.
        /// </summary>
        public void ExportTasviehFactorTarafHesabList(string destinationFile)
        {
            var fileName = "TasviehFactorTarafHesabSampleFile.xlsx";
            if (!File.Exists(fileName))
            {
                throw new ApplicationException("نمونه فایل یافت نشد");
            }
            try
            {
                // Overwrites any existing destination file. A copy failure is logged and rethrown
                // as an ApplicationException, so ExportExcel shows its message.
                File.Copy(fileName, destinationFile, true);
            }
            catch (Exception exp)
            {
                Forooshgah.Log.Logger.LogManager.Instance.LogError(new Forooshgah.Log.Logger.LogData(Forooshgah.Common.LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_TarafHesabListViewModel),
                    System.Reflection.MethodBase.GetCurrentMethod().Name, exp.Message, exp.StackTrace));
                throw new ApplicationException("امکان ساخت فایل در مسیر انتخاب شده وجود ندارد");

            }
            using (var package = new ExcelPackage())
            {
                using (var stream = File.OpenRead(destinationFile))
                {
                    package.Load(stream);
                }
                ExcelWorksheet worksheet = package.Workbook.Worksheets.First();
                // Deletes 20 rows starting at row 2 and shifts the rest up, which clears the
                // template's sample rows while keeping the header in row 1.
                worksheet.DeleteRow(2, 20, shiftOtherRowsUp: true);
                var Items = this.ListTasviehFactorTarafHesab.ToList();
                // Inserts one row per item at row 2, so data fills rows 2 through Count+1 and
                // anything below the template table moves down.
                worksheet.InsertRow(2, Items.Count);
                var columnCount = 8;
                for (int i = 0; i < Items.Count; i++)
                {
                    worksheet.Cells[i + 2, 1].Value = Items[i].Code;
                    worksheet.Cells[i + 2, 2].Value = Items[i].Nam;
                    worksheet.Cells[i + 2, 3].Value = Items[i].NamKhanevadegi;
                    worksheet.Cells[i + 2, 4].Value = Items[i].Sarjam;
                    worksheet.Cells[i + 2, 5].Value = Items[i].JamNaghdi;
                    worksheet.Cells[i + 2, 6].Value = Items[i].JamKartkhan;
                    worksheet.Cells[i + 2, 7].Value = Items[i].JamBedehiNesiyeh;
                    worksheet.Cells[i + 2, 8].Value = Items[i].JamBedehiEtebari;
                }
                // Draws thin borders on rows 2 to Count+1 across columns 1 to 8. For example, with
                // three items the range is from A2 to H4.
                worksheet.Cells[2, 1, Items.Count + 1, columnCount].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                worksheet.Cells[2, 1, Items.Count + 1, columnCount].Style.Border.Left.Style = ExcelBorderStyle.Thin;
                worksheet.Cells[2, 1, Items.Count + 1, columnCount].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                worksheet.Cells[2, 1, Items.Count + 1, columnCount].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                File.WriteAllBytes(destinationFile, package.GetAsByteArray());
            }
        }

        #endregion
    }
}
