/*
 * Shows a report of the financial movements of external accounts for the current fiscal period,
 * both as one summary row per account and as the documents behind each row, and prints it. A
 * search runs on a worker thread, keeps dates inside the current fiscal period and fills both the
 * summary list and the full movement list. Choosing a summary row filters the kept movement list
 * down to that account, and choosing a movement opens either its payment rows or its goods rows.
 * Visibility flags switch between these three screens, and the print command looks at them to
 * choose between printing the summary and printing one account's detail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Arash;
using Commons.Database;
using Commons.Foundation;
using Commons.Reactive;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Common;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight;
using log4net;
using Mercury.Framework;
using NHibernate.Linq;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Telerik.Windows.Controls;

namespace Forooshgah.ViewModel.Report
{
    public class MoroorGardeshMaliTarafHesabViewModel : ViewModel
    {
        private List<KholasehMoroorGardeshMaliTarafHesab> _kholasehMoroorGardeshMaliTarafHesabList;
        private IList<MoroorGardeshMaliTarafHesab> _moroorGardeshMaliTarafHesabList;
        private List<RadifSanadDaryaftPardakht> _daryaftPardakhtDetailItems;
        private List<RadifSanadKalaDarMoroorGardeshMaliTarafHesab> _factorDetailItems;
        private DateTime fromDate;
        private DateTime toDate;
        private bool returnToDetailListButtonIsVisible;
        private bool mainGridIsVisible;
        private bool detailGridIsVisible;
        private bool borderIsVisible;
        private bool detailFactorGridIsVisible;
        private bool detailDaryaftPardakhtGridIsVisible;
        private string detailGridTitle;
        /// <summary>
        /// The summary row last opened with ShowDetailAction; it stays set after returning to the
        /// main list and is what PrintMoroorGardeshMaliTarafHesabAction prints while a detail
        /// screen is showing.
        /// </summary>
        private KholasehMoroorGardeshMaliTarafHesab selectedTarafHesabSooratMali;
        /// <summary>
        /// Account filter for the search: null means every account, otherwise only this account's
        /// summary and movements are loaded.
        /// </summary>
        private TarafHesabBirooni selectedTarafHesab;

        public override bool HasPermission
        {
            get
            {
                return Forooshgah.Helper.PermissionHandler.HasPermission(Permissions.MoroorGardeshMaliTarafHesab);
            }
        }

        public MoroorGardeshMaliTarafHesabViewModel()
        {
            // Each command wraps a single-argument action; PrintFactorCommand gets no can-execute
            // check here, so CanPrintFactor is not consulted by it.
            PrintCommand = new FrooshgahRelayCommand(PrintMoroorGardeshMaliTarafHesabAction);
            SearchCommand = new FrooshgahRelayCommand(SearchOnMoroorGardeshMaliTarafHesabAction);
            PrintFactorCommand = new FrooshgahRelayCommand(PrintFactorMoroorGardeshMaliTarafHesabAction);
            PrintDetailCommand = new FrooshgahRelayCommand(PrintDetailMoroorGardeshMaliTarafHesabAction);
            ShowDetailCommand = new FrooshgahRelayCommand(ShowDetailAction);
            ShowSanadDetailCommand = new FrooshgahRelayCommand(ShowSanadDetailAction);
            ReturnToMainListCommand = new FrooshgahRelayCommand(ReturnToMainListAction);
            ReturnToDetailListCommand = new FrooshgahRelayCommand(ReturnToDetailListAction);
            Forooshgah.Common.HelpIndexing.Index = Forooshgah.Common.HelpIndedx.MoroorGardeshMaliTarafhesab;
            // A change of fiscal period elsewhere in the main window re-reads the report dates and
            // searches again through SelectDoreMaliAction.
            MainWindowViewModel.DoreMaliSelected += SelectDoreMaliAction;

            fromDate = DateTime.Now;
            toDate = DateTime.Now;
            mainGridIsVisible = true;
            detailGridIsVisible = false;
            returnToDetailListButtonIsVisible = false;
            // The report period from PublicFunctions replaces the DateTime.Now values set just
            // above, so the starting dates come from the shared report setting.
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            BusyContent = "در حال خواندن اطلاعات";
        }

        private void SelectDoreMaliAction(DorehMali obj)
        {
            // Writes the backing fields directly, which skips Set and its change notification; the
            // two RaisePropertyChanged calls below make the bound date pickers show the new range.
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            RaisePropertyChanged("FromDate");
            RaisePropertyChanged("ToDate");
            // The search clamps the new dates to the selected period and returns the view to the
            // main list.
            SearchOnMoroorGardeshMaliTarafHesabAction();
        }



        #region PrintFactorCommand

        public FrooshgahRelayCommand PrintFactorCommand { get; set; }

        /// <summary>
        /// Bound to Ctrl+P through KeyMapping; it hands printing to FactorService.PrintFactor with
        /// the fixed arguments false and 0 and does not use the selected rows of this view.
        /// </summary>
        [KeyMapping(Key.P, ModifierKeys.Control)]
        public void PrintFactorMoroorGardeshMaliTarafHesabAction(object obj)
        {
            var factorService = new FactorService();
            factorService.PrintFactor(false, 0);
        }

        public bool CanPrintFactor(object obj)
        {
            return true;
        }

        #endregion



        #region Properties

        public List<KholasehMoroorGardeshMaliTarafHesab> KholasehMoroorGardeshMaliTarafHesabList
        {
            get { return _kholasehMoroorGardeshMaliTarafHesabList; }
            set { Set(() => KholasehMoroorGardeshMaliTarafHesabList, ref _kholasehMoroorGardeshMaliTarafHesabList, value); }
        }

        public IList<MoroorGardeshMaliTarafHesab> MoroorGardeshMaliTarafHesabList
        {
            get { return _moroorGardeshMaliTarafHesabList; }
            set { Set(() => MoroorGardeshMaliTarafHesabList, ref _moroorGardeshMaliTarafHesabList, value); }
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
        /// Each read queries ForooshgahContext again and builds a new list, so bind it once rather
        /// than reading it in a loop.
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
        public FrooshgahRelayCommand ReturnToDetailListCommand { get; set; }

        /// <summary>
        /// Main-list screen: only the summary grid shows, and every detail grid, the border and the
        /// back-to-detail button are hidden.
        /// </summary>
        private void ReturnToMainListAction(object obj)
        {
            MainGridIsVisible = true;
            DetailGridIsVisible = false;
            BorderIsVisible = false;
            DetailFactorGridIsVisible = false;
            DetailDaryaftPardakhtGridIsVisible = false;
            ReturnToDetailListButtonIsVisible = false;
        }

        /// <summary>
        /// Detail-list screen: the movements of the opened account show inside the border; the
        /// document grids and the back button are hidden again.
        /// </summary>
        private void ReturnToDetailListAction(object obj)
        {
            MainGridIsVisible = false;
            DetailGridIsVisible = true;
            BorderIsVisible = true;
            DetailFactorGridIsVisible = false;
            DetailDaryaftPardakhtGridIsVisible = false;
            ReturnToDetailListButtonIsVisible = false;

        }


        #endregion

        private bool _isBusy;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                Set(() => IsBusy, ref _isBusy, value);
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
                Set(() => BusyContent, ref _busyContent, value);
            }
        }

        /// <summary>
        /// Loads an embedded report definition, connects it to the database, compiles and renders
        /// it, saves the result next to the other reports and returns its bytes. For
        /// "Forooshgah.Reports.MoroorGardeshMaliTarafHesabkhas.mrt" the copy is written as
        /// "Forooshgah.Reports.MoroorGardeshMaliTarafHesabkhas.tmp" under
        /// FactorService.ReportFolder.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            // Creating the folder first lets File.Delete and File.WriteAllBytes below work on a
            // first run.
            if (!Directory.Exists(FactorService.ReportFolder))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }
            // Replace swaps every ".mrt" in the name, not only the extension.
            string path = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            Byte[] compiledReport = null;

            // Removes any copy from an earlier print; File.Delete does nothing when the file is
            // absent.
            File.Delete(path);
            // A name that is not an embedded resource gives a null stream, and reading its Length
            // then throws; PrintDetailMoroorGardeshMaliTarafHesabAction catches that and shows its
            // printer error.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                compiledReport = new Byte[stream.Length];
                stream.Read(compiledReport, 0, compiledReport.Length);
            }

            StiReport report = new StiReport();
            report.Load(compiledReport);
            // The data source is named "Connection" and uses the application's connection string,
            // so the report's queries run against the live database.
            report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();
            compiledReport = report.SaveToByteArray();
            // کد زیر باعث کپی شدن موقتی گزارش در یک مسیر پیشفرض می شود
            File.WriteAllBytes(path, compiledReport);
            return compiledReport;
        }

        /// <summary>
        /// Opens the detail screen for one summary row passed as the command parameter. It filters
        /// the full movement list kept by the last search, so a search must have run first, and the
        /// public list then holds only this account's movements until the next search.
        /// </summary>
        private void ShowDetailAction(object obj)
        {
            IsBusy = true;
            BorderIsVisible = true;
            MainGridIsVisible = false;
            DetailGridIsVisible = true;
            DetailFactorGridIsVisible = false;
            DetailDaryaftPardakhtGridIsVisible = false;
            ReturnToDetailListButtonIsVisible = false;
            selectedTarafHesabSooratMali = (KholasehMoroorGardeshMaliTarafHesab)obj;
            // The grid title is the account's title taken from the summary row.
            DetailGridTitle = selectedTarafHesabSooratMali.OnvanTarafHesab;
            // Filters the private copy, not MoroorGardeshMaliTarafHesabList, because that public
            // list is replaced here by the filtered subset; opening a second account still filters
            // from the full result.
            MoroorGardeshMaliTarafHesabList = moroorGardeshMaliTarafHesabList.Where(radif => radif.TarafHesabID == selectedTarafHesabSooratMali.TarafHesabID).ToList();
            IsBusy = false;
        }

        /// <summary>
        /// Opens one movement document. Payment documents show their rows in the shared
        /// PaymentListViewModel; every other document shows its goods rows in the factor grid. The
        /// back-to-detail button is shown so the user can return to this account's movement list.
        /// </summary>
        private void ShowSanadDetailAction(object obj)
        {
            IsBusy = true;
            MainGridIsVisible = false;
            DetailGridIsVisible = false;
            ReturnToDetailListButtonIsVisible = true;
            var sanad = (MoroorGardeshMaliTarafHesab)obj;
            // Only a value of true takes the payment branch; everything else is treated as a goods
            // document.
            if (sanad.IsDaryaftPardakht == true)
            {
                // The payment view model is made once, with an empty list and PaymentKind.Daryaft,
                // and later calls only replace its rows, so the same view stays bound.
                if (_paymentContent == null)
                {
                    PaymentContent = new PaymentListViewModel(new EList<RadifSanadDaryaftPardakht>(false), PaymentKind.Daryaft);
                }
                // Loads the document by ID and flattens its rows; an unknown ID gives an empty
                // list.
                EList<RadifSanadDaryaftPardakht> radifSanadDaryaftPardakhtList =  ForooshgahContext.SanadDaryaftPardakht.Where(x => x.ID == sanad.SanadID).SelectMany(x => x.Radifha).ToEList(false);
                PaymentContent.RadifSanadDaryaftPardakhtList = radifSanadDaryaftPardakhtList;
                DetailFactorGridIsVisible = false;
                DetailDaryaftPardakhtGridIsVisible = true;

            }
            else
            {
                // Goods rows come from a context query keyed by the document ID.
                FactorDetailItems = ForooshgahContext.RadifSanadKalaDarMoroorGardeshMaliTarafHesab(sanad.SanadID).ToList();
                DetailFactorGridIsVisible = true;
                DetailDaryaftPardakhtGridIsVisible = false;
            }
            IsBusy = false;
        }

        private PaymentListViewModel _paymentContent;

        public PaymentListViewModel PaymentContent
        {
            get
            {
                return _paymentContent;
            }
            set
            {
                Set(() => PaymentContent, ref _paymentContent, value);
            }
        }

        /// <summary>
        /// Prints one account's movements using the embedded detail report. A null parameter does
        /// nothing. The report gets the date range, current fiscal period, account, branch and
        /// rial-to-toman setting as variables; the user's print settings then choose between a
        /// preview window and the print dialog with the stored printer and copy count.
        /// </summary>
        private void PrintDetailMoroorGardeshMaliTarafHesabAction(object obj)
        {
            try
            {
                if (obj != null)
                {
                    // The returned bytes are already compiled and rendered, and are loaded again
                    // below as a new report that gets its own connection and compile.
                    byte[] compiledReport = GetFactorReportTemp(string.Concat("Forooshgah.Reports.", "MoroorGardeshMaliTarafHesabkhas.mrt"));
                    StiReport report = new StiReport();
                    report.Load(compiledReport);
                    report.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                    report.Compile();
                    // Variables are set after Compile, which is when the compiled report exposes
                    // them through its indexer.
                    report["RialToman"] = App.RialToToman;
                    report["AzTarikh"] = fromDate;
                    report["TaTarikh"] = toDate;
                    report["DorehMaliJariId"] = ForooshgahContext.DorehMaliUserSettings.DorehMaliJari;
                    report["TarafHesabID"] = ((KholasehMoroorGardeshMaliTarafHesab)obj).TarafHesabID;
                    // Branch choice: the application's current branch wins unless it is -1, then
                    // the branch picked here, then -1. With App.ShobehJari -1 and a picked branch
                    // with ID 3 the value is 3; with neither it is -1.
                    report["ShobehJariId"] = App.ShobehJari != -1 ? App.ShobehJari : (selectedShobeh != null ? selectedShobeh.ID : -1);
                    // Persian-calendar strings of the same dates for the report header.
                    report["AzTarikhPersian"] = new PersianDate(fromDate).ToDateString();
                    report["TaTarikhPersian"] = new PersianDate(toDate).ToDateString();


                    var userSettings = default(PrintSettings);
                    // Settings are read in their own session, which is disposed before the report
                    // is shown.
                    using (var sessionHandler = new SessionHandler())
                    {
                        userSettings = sessionHandler.Session.GetUserSettings<PrintSettings>();
                    }

                    if (userSettings.PrintPriviewReportActive)
                    {
                        report.ShowWithWpf(Application.Current.MainWindow, true);
                    }
                    else
                    {
                        report.Render();
                        this.ReportPrinter = userSettings.ReportPrinter;
                        // The stored copy count is cast to short, the type PrintViewModel takes.
                        this.ReportCount = (short)userSettings.TedadPrintReport;
                        var windowService = new WindowDialogService();
                        var viewmodel = new PrintViewModel(report, this.ReportPrinter, this.ReportCount);
                        windowService.ShowDialog("چاپ", viewmodel);
                        // Gives focus back to the main window once the modal print dialog closes.
                        Application.Current.MainWindow.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception window is switched off only around Handle, so the error is passed
                // to the handler without its window and the user sees the short printer message
                // below instead.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }

        }

        public string ReportPrinter { get; set; }
        public short ReportCount { get; set; }

        /// <summary>
        /// One print command serves all screens: while the detail list or a document is showing it
        /// prints the opened account, and otherwise it prints the summary through PrintService.
        /// </summary>
        private void PrintMoroorGardeshMaliTarafHesabAction(object obj)
        {
            if (DetailGridIsVisible || ReturnToDetailListButtonIsVisible)
            {
                // With no account opened yet, nothing is printed from the detail screens.
                if (selectedTarafHesabSooratMali != null)
                {
                    PrintDetailMoroorGardeshMaliTarafHesabAction(selectedTarafHesabSooratMali);
                }
            }
            else
            {
                var printService = new PrintService();
                var parameters = new Dictionary<string, object>();
                parameters.Add(ReportVariables.MoroorGardeshMaliTarafHesab_fromDate.ToString(), fromDate);
                parameters.Add(ReportVariables.MoroorGardeshMaliTarafHesab_toDate.ToString(), ToDate);
                // Same branch choice as in the detail print: current branch, then picked branch,
                // then -1.
                parameters.Add(ReportVariables.MoroorGardeshMaliTarafHesab_shobehJariId.ToString(), App.ShobehJari != -1 ? App.ShobehJari : (selectedShobeh != null ? selectedShobeh.ID : -1));
                parameters.Add(ReportVariables.MoroorGardeshMaliTarafHesab_tarafHesabId.ToString(),
                SelectedTarafHesab == null ? -1 : SelectedTarafHesab.ID);
                printService.Print(ReportType.MoroorGardeshMaliTarafHesab, parameters);
            }
        }

        public FrooshgahRelayCommand SearchCommand { get; set; }

        private VahedSenfi selectedShobeh;

        public VahedSenfi SelectedShobeh
        {
            get
            {
                return selectedShobeh;
            }
            set
            {
                Set(() => SelectedShobeh, ref selectedShobeh, value);
            }
        }

        /// <summary>
        /// Full movement result of the last search; ShowDetailAction filters this copy while the
        /// public property may hold a filtered subset.
        /// </summary>
        private IList<MoroorGardeshMaliTarafHesab> moroorGardeshMaliTarafHesabList;

        /// <summary>
        /// Runs the queries synchronously on the caller's thread;
        /// SearchOnMoroorGardeshMaliTarafHesabAction calls it through Task.Run.
        /// </summary>
        public void SearchAsync()
        {
            // The current fiscal period's start and end bound the search. With a period from the
            // first to the last day of a year, a FromDate before the first day is moved up to it
            // and a ToDate after the last day is moved back to it; dates already inside are kept.
            var fromDateDoreJari = ForooshgahContext.DorehMali.FirstOrDefault(dorehMali => dorehMali.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari).TarikhShoro.Value;
            var toDateDoreJari = ForooshgahContext.DorehMali.FirstOrDefault(dorehMali => dorehMali.ID == ForooshgahContext.DorehMaliUserSettings.DorehMaliJari).TarikhPayan.Value;
            if (FromDate < fromDateDoreJari)
                FromDate = fromDateDoreJari;
            if (ToDate > toDateDoreJari)
                ToDate = toDateDoreJari;
            if (selectedTarafHesab == null)
            {
                // No account filter: summary rows for every account in the range and branch.
                KholasehMoroorGardeshMaliTarafHesabList = ForooshgahContext.KholasehMoroorGardeshMaliTarafHesab(FromDate, ToDate, App.ShobehJari != -1 ? App.ShobehJari : (selectedShobeh != null ? selectedShobeh.ID : -1));
                // A list holding one null item is turned into null so the grid shows nothing
                // instead of an empty row.
                if (KholasehMoroorGardeshMaliTarafHesabList.Count == 1 && KholasehMoroorGardeshMaliTarafHesabList[0] == null) // در صوتی که موجودی یک طرف حساب صفر باشد نال برگردانده می شود
                {
                    KholasehMoroorGardeshMaliTarafHesabList = null;
                }

                MoroorGardeshMaliTarafHesabList = ForooshgahContext.MoroorGardeshMaliTarafHesab(FromDate, ToDate, App.ShobehJari != -1 ? App.ShobehJari : (selectedShobeh != null ? selectedShobeh.ID : -1));
                // Stores the full result so later detail views can filter it.
                moroorGardeshMaliTarafHesabList = MoroorGardeshMaliTarafHesabList;
            }
            else
            {
                // With an account chosen, its single summary row is wrapped in a list so the same
                // grid binding works; a null row becomes a one-item null list and is cleared just
                // below.
                KholasehMoroorGardeshMaliTarafHesabList = new List<KholasehMoroorGardeshMaliTarafHesab>() { ForooshgahContext.KholasehMoroorGardeshMaliTarafHesabEntekhabShodeh(FromDate, ToDate, selectedTarafHesab.ID, App.ShobehJari != -1 ? App.ShobehJari : (selectedShobeh != null ? selectedShobeh.ID : -1)) };
                if (KholasehMoroorGardeshMaliTarafHesabList.Count == 1 && KholasehMoroorGardeshMaliTarafHesabList[0] == null) // در صوتی که موجودی یک طرف حساب صفر باشد نال برگردانده می شود
                {
                    KholasehMoroorGardeshMaliTarafHesabList = null;
                }

                MoroorGardeshMaliTarafHesabList = ForooshgahContext.MoroorGardeshMaliTarafHesabEntekhabShodeh(FromDate, ToDate, selectedTarafHesab.ID, App.ShobehJari != -1 ? App.ShobehJari : (selectedShobeh != null ? selectedShobeh.ID : -1));
                moroorGardeshMaliTarafHesabList = MoroorGardeshMaliTarafHesabList;
            }
        }

        /// <summary>
        /// Command handler for searching; obj is not used, and SelectDoreMaliAction calls it with
        /// no argument.
        /// </summary>
        private async void SearchOnMoroorGardeshMaliTarafHesabAction(object obj = null)
        {
            IsBusy = true;
            try
            {
                // The queries run on a worker thread, so the busy indicator keeps updating while
                // they run; awaiting brings any exception back here to the catch below.
                await Task.Run(() =>
                {
                    SearchAsync();
                });

                // After a search the old detail and document screens no longer match the new data,
                // so the view goes back to the main list.
                ReturnToMainListAction(null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(ex);
            }
            finally
            {
                // In finally so the busy indicator clears even when the search throws.
                IsBusy = false;
            }
        }
    }
}
