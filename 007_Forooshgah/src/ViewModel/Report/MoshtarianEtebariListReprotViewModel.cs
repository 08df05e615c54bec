/*
 * Lists credit-controlled customers with their credit limit, unsettled credit and remaining
 * credit, and lets the user search, export, print and settle them in bulk. A search runs on a
 * background task: it queries the context for a date range, an optional account and a branch, maps
 * each row to a MoshtarianEtebariModel and replaces the MoshtarianEtebari collection, which the
 * Excel export and the print report both read. The grid's selection is copied into
 * SelectedMoshtarianEtebari. Bulk settlement walks that selection, building a settlement and a
 * cash receipt for each customer, and then runs the search again. Long operations set IsBusy and
 * BusyContent around their background work.
 */
using Commons.Reactive;
using Forooshgah.UIModel;
using Forooshgah.Helper;
using Mercury.Framework;
using Arash;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Data;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using System.IO;
using System.Management;
using System.Threading.Tasks;
using System.Reflection;
using Stimulsoft.Report;
using Commons.Foundation;
using Telerik.Windows.Controls;
using System.Data.SqlClient;

namespace Forooshgah.ViewModel.Report
{
    public class MoshtarianEtebariListReprotViewModel : ViewModel
    {
        #region Public

        /// <summary>
        /// Access to this report is decided by the MoshtarianEtebariListReport permission.
        /// </summary>
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.MoshtarianEtebariListReport); }
        }
        private ObservableCollection<MoshtarianEtebariModel> moshtarianEtebariModel;
        /// <summary>
        /// Current search result and the single source for the Excel export and the printed report;
        /// a search replaces it with a new collection instead of editing it in place.
        /// </summary>
        public ObservableCollection<MoshtarianEtebariModel> MoshtarianEtebari
        {
            get { return moshtarianEtebariModel; }
            set { Set(() => MoshtarianEtebari, ref moshtarianEtebariModel, value); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(() => IsBusy, ref _isBusy, value); }
        }

        private string _busyContent;
        public string BusyContent
        {
            get { return _busyContent; }
            set { Set(() => BusyContent, ref _busyContent, value); }
        }

        /// <summary>
        /// Re-queries the context on every get and returns a new list holding only accounts whose
        /// ControlEtebar is true.
        /// </summary>
        public List<TarafHesabBirooni> TarafHesabList
        {
            get
            {
                return
                    ForooshgahContext.DisposableTarafHesabBirooni
                    .Where(t => t.ControlEtebar == true).ToList();

            }
        }

        private TarafHesabBirooni _selectedTarafHesabBirooni;
        public TarafHesabBirooni SelectedTarafHesabBirooni
        {
            get
            {
                return _selectedTarafHesabBirooni;
            }
            set
            {
                Set<TarafHesabBirooni>(() => SelectedTarafHesabBirooni, ref _selectedTarafHesabBirooni, value);
            }
        }

        private EList<MoshtarianEtebariModel> _selectedMoshtarianEtebari;
        /// <summary>
        /// Mirrors the grid's current multi-selection; it is created empty in the constructor and
        /// refilled by MoshtariSelectionChangedAction, then read by TasviehAsync.
        /// </summary>
        public EList<MoshtarianEtebariModel> SelectedMoshtarianEtebari
        {
            get
            {
                return _selectedMoshtarianEtebari;
            }
            set
            {
                Set<EList<MoshtarianEtebariModel>>(() => SelectedMoshtarianEtebari, ref _selectedMoshtarianEtebari, value);
            }
        }
        #region DateProperties

        private DateTime fromDate;
        /// <summary>
        /// Unlike the other bound properties, the two date properties write their field directly
        /// instead of going through Set.
        /// </summary>
        public DateTime FromDate
        {
            get
            {
                return fromDate;
            }
            set
            {
                fromDate = value;
            }
        }

        private DateTime toDate;
        public DateTime ToDate
        {
            get
            {
                return toDate;
            }
            set
            {
                toDate = value;
            }
        }
        #endregion

        public FrooshgahRelayCommand SearchCommand { get; set; }

        public FrooshgahRelayCommand MoshtariSelectionChangedCommand { get; set; }

        /// <summary>
        /// Shows the busy indicator, runs the query on a thread-pool task and clears the indicator
        /// once it finishes; a tarafHesabId of 0 means all accounts.
        /// </summary>
        private async void PresentMoshtarianEtebari(int tarafHesabId = 0)
        {
            BusyContent = "در حال پردازش اطلاعات";
            IsBusy = true;
            await Task.Run(() =>
            {
                SearchAsync(tarafHesabId);
            });
            IsBusy = false;
        }
        /// <summary>
        /// Runs off the UI thread when called from PresentMoshtarianEtebari, and also directly at
        /// the end of TasviehAsync. It assigns MoshtarianEtebari from whichever thread runs it.
        /// </summary>
        private void SearchAsync(int tarafHesabId = 0)
        {
            var result = new ObservableCollection<MoshtarianEtebariModel>();
            List<MoshtarianEtebari> finalResult;
            // Account 0 is turned into -1 for the query. The branch argument is App.ShobehJari
            // unless that is -1; in that case it is the selected branch's ID, or -1 when none is
            // selected. For example, with ShobehJari -1 and a selected branch of ID 4, the query
            // gets 4.
            if (tarafHesabId == 0)
            {
                finalResult = ForooshgahContext.MoshtarianEtebari(FromDate, ToDate,-1,
                    App.ShobehJari != -1
                        ? App.ShobehJari
                        : SelectedShobeh != null
                            ? SelectedShobeh.ID
                            : -1).ToList();
            }
            else
            {
                finalResult = ForooshgahContext.MoshtarianEtebari(FromDate, ToDate, tarafHesabId,
                    App.ShobehJari != -1
                        ? App.ShobehJari
                        : SelectedShobeh != null
                            ? SelectedShobeh.ID
                            : -1).ToList();
            }
           
            // Each query row is copied field by field into a model, with TarafHesabID becoming
            // MoshtariID; a null result leaves an empty collection.
            if (finalResult != null)
            {
                foreach (var item in finalResult)
                {
                    var moshtari = new MoshtarianEtebariModel();
                    moshtari.Code = item.Code;
                    moshtari.Nam=item.Nam;
                    moshtari.NamKhanevadegi=item.NamKhanevadegi;
                    moshtari.EtebariTasviehNashodeh =item.EtebariTasviehNashodeh;
                    moshtari.MoshtariID=item.TarafHesabID;
                    moshtari.MizanEtebar = item.MizanEtebar;
                    moshtari.MandehEtebar = item.MandehEtebar;
                    result.Add(moshtari);
                }
            }
           
            this.MoshtarianEtebari = result;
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
                Set<VahedSenfi>(() => SelectedShobeh, ref selectedShobeh, value);

            }
        }
        #endregion

        #region Command Actions

        private string ReportName;

        private List<RadifSanadTasvieh> Copy;

        public EList<RadifSanadTasvieh> SanadList;

        public FrooshgahRelayCommand PrintCommand { get; set; }

        public FrooshgahRelayCommand TasviehGoroohiCommand { get; set; }

        /// <summary>
        /// Wires the commands and loads the embedded report name. The dates are first set to now,
        /// then overwritten by the out parameters of GetReportDatePeriod.
        /// </summary>
        public MoshtarianEtebariListReprotViewModel()
        {
            ReportName = "Forooshgah.Reports.MoshtarianEtebariListReport.mrt";
            PrintCommand = new FrooshgahRelayCommand(PrintAction);
            Forooshgah.Common.HelpIndexing.Index = Forooshgah.Common.HelpIndedx.ListBedehkaran;
            SearchCommand = new FrooshgahRelayCommand(SearchOnMoroorGardeshMaliTarafHesabAction);
            TasviehGoroohiCommand = new FrooshgahRelayCommand(TasviehGoroohiAction);
            MoshtariSelectionChangedCommand = new FrooshgahRelayCommand(MoshtariSelectionChangedAction);
            fromDate = DateTime.Now;
            toDate = DateTime.Now;
            PublicFunctions.GetReportDatePeriod(out fromDate, out toDate);
            // The selection list must exist before any selection change or settlement runs,
            // because both call members on it without a null check.
            SelectedMoshtarianEtebari = new EList<MoshtarianEtebariModel>(false);

        }

        /// <summary>
        /// Clears the list first so that it holds exactly the grid's current selection; each
        /// element of the incoming collection is cast to MoshtarianEtebariModel.
        /// </summary>
        private void MoshtariSelectionChangedAction(object selectedList)
        {
            SelectedMoshtarianEtebari.Clear();
            foreach (MoshtarianEtebariModel item in (System.Collections.ICollection)selectedList)
            {         
                SelectedMoshtarianEtebari.Add(item);
            }
      
        }

        private void TasviehGoroohiAction(object obj)
        {
            Tasvieh();
        }

        /// <summary>
        /// Same busy pattern as the search; IsBusy is reset after the task even when TasviehAsync
        /// returns early.
        /// </summary>
        private async void Tasvieh()
        {
            BusyContent = "در حال پردازش اطلاعات";
            IsBusy = true;
            await Task.Run(() =>
            {
                TasviehAsync();
            });
            IsBusy = false;
        }

        /// <summary>
        /// Asks for a target file, then builds the workbook on a background task.
        /// ApplicationException messages from the export are shown as they are. Any other exception
        /// gets a generic message and is passed to ExceptionHandler with its window turned off for
        /// that one call. Both cases are logged.
        /// </summary>
        public async void ExportExcel()
        {
            var exportExcelViewModel = new ExportExcelViewModel();
            var dialog = new WindowDialogService();
            if (dialog.ShowDialog("خروجی اکسل", exportExcelViewModel, false, true, true, ResizeMode.CanResizeWithGrip, WindowState.Normal) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    BusyContent = "در حال ساخت فایل اکسل";
                    IsBusy = true;
                    await Task.Run(() =>
                    {
                        ExportMoshtarianEtebariList(exportExcelViewModel.ExportFileText);
                    });
                    IsBusy = false;
                    PersianRadWindow.SuccessfulSaveMessage();
                }
                catch (ApplicationException ex)
                {
                    IsBusy = false;
                    PersianRadWindow.Error(ex.Message, null);
                    LogManager.Instance.LogError(new LogData(Forooshgah.Common.LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_TarafHesabListViewModel), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    PersianRadWindow.Error("مشکلی در ایجاد فایل اکسل به وجود آمده است", null);
                    ExceptionHandler.ShowExceptionWindow = false;
                    ExceptionHandler.Handle(ex);
                    ExceptionHandler.ShowExceptionWindow = true;
                    LogManager.Instance.LogError(new LogData(Forooshgah.Common.LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_TarafHesabListViewModel), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                }
            }
        }


        #region ExportExcel
        /// <summary>
        /// Copies a template workbook from the working directory to the target, overwriting it, and
        /// then fills the copy. A missing template or a failed copy becomes an ApplicationException
        /// so that ExportExcel can show its message.
        /// </summary>
        public void ExportMoshtarianEtebariList(string destinationFile)
        {
            var fileAddress = "MoshtarianEtebariSampleFile.xlsx";

            if (!File.Exists(fileAddress))
            {
                throw new ApplicationException("نمونه فایل یافت نشد");
            }
            try
            {
                File.Copy(fileAddress, destinationFile, true);
            }
            catch (Exception ex)
            {
                LogManager.Instance.LogError(new LogData(Forooshgah.Common.LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_TarafHesabListViewModel), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                throw new ApplicationException("امکان ساخت فایل در مسیر انتخاب شده وجود ندارد");
            }

            using (var pck = new OfficeOpenXml.ExcelPackage())
            {
                using (var stream = File.OpenRead(destinationFile))
                {
                    pck.Load(stream);
                }
                var ws = pck.Workbook.Worksheets.First();
                // Removes 20 template rows starting at row 2, then inserts one row per customer at
                // row 2 so that row 1, the header, stays.
                ws.DeleteRow(2, 20, true);
                var data = MoshtarianEtebari.ToList();
                ws.InsertRow(2, data.Count);
                var columnsNumber = 6;
                // Item i goes to row i + 2; for 3 customers that is rows 2 to 4, and the border
                // range below becomes rows 2 to 4 by columns 1 to 6.
                for (var i = 0; i < data.Count; i++)
                {
                    ws.Cells[i + 2, 1].Value = data[i].Code;
                    ws.Cells[i + 2, 2].Value = data[i].Nam;
                    ws.Cells[i + 2, 3].Value = data[i].NamKhanevadegi;
                    ws.Cells[i + 2, 4].Value = data[i].MizanEtebar;
                    ws.Cells[i + 2, 5].Value = data[i].EtebariTasviehNashodeh;
                    ws.Cells[i + 2, 6].Value = data[i].MandehEtebar;
                }
                ws.Cells[2, 1, data.Count + 1, columnsNumber].Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                ws.Cells[2, 1, data.Count + 1, columnsNumber].Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                ws.Cells[2, 1, data.Count + 1, columnsNumber].Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                ws.Cells[2, 1, data.Count + 1, columnsNumber].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                // The package was loaded from a stream that is already closed, so the whole result
                // is written back over the copied file.
                File.WriteAllBytes(destinationFile, pck.GetAsByteArray());
            }
        }

        #endregion

        /// <summary>
        /// Runs on a background thread, so every message box goes through the dispatcher. With an
        /// empty selection it shows an error and settles nothing.
        /// </summary>
        private void TasviehAsync()
        {
            if (SelectedMoshtarianEtebari.Count==0)
            {
                IsBusy = false;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    PersianRadWindow.Error("لطفا حداقل یک مشتری انتخاب کنید!", null);
                }));
                return;

            }

            // Removes documents, and their rows, that have document number 0, a VazeyatTasvieh of
            // 2 and a state of 5, both credit and non-credit, before new settlements are made. Any
            // exception from these deletes is caught and ignored, so the loop below still runs.
            using (var handler = new SessionHandler())
            {
                try
                {
                    handler.Session.Execute("delete from RadifSanad where SanadID in(select ID from Sanad where ShomarehSanad = 0 and IsEtebari = 1 and VazeyatTasvieh = 2 and state = 5)");
                    handler.Session.Execute("delete from Sanad where ShomarehSanad = 0 and IsEtebari = 1 and VazeyatTasvieh = 2 and state = 5");
                    //tasviye sanad dryaftpardakht ham akaas shavad
                    handler.Session.Execute("delete from RadifSanad where SanadID in(select ID from Sanad where ShomarehSanad = 0 and IsEtebari = 0 and VazeyatTasvieh = 2 and state = 5)");
                    handler.Session.Execute("delete from Sanad where ShomarehSanad = 0 and IsEtebari = 0 and VazeyatTasvieh = 2 and state = 5");

                }
                catch (Exception)
                {
                }
            }
            // Only customers with unsettled credit greater than zero are settled, each with its
            // own settlement document.
            foreach (var item in SelectedMoshtarianEtebari.Where(m=>m.EtebariTasviehNashodeh>0).ToEList())
            {
                var tasvieh = new SanadTasvieh();
                tasvieh.AfterCreation();
                tasvieh.TarafMoghabel =
                    ForooshgahContext.TarafHesab
                        .SingleOrDefault(
                            t => t.ID == item.MoshtariID);
                
                // Every credit document of this customer becomes one settlement row whose settled
                // amount is that document's remaining balance.
                var factors = ForooshgahContext.AsnadForTasvieh
                    .Where(factor => factor.TarafMoghabelID == item.MoshtariID
                    && factor.IsEtebari == true).ToList();
                // Copy is a field reused across customers, so it is cleared here to stop rows from
                // the previous customer being added again.
                if (Copy == null)
                {
                    Copy = new List<RadifSanadTasvieh>();
                }
                else
                {
                    Copy.Clear();
                }
                foreach (var fac in factors)
                {
                    var cacheToTasvieh =
                             ForooshgahContext.SanadKalaWithIDWithoutTarafMoghabelAndFetch(fac.SanadID);
                    Copy.Add(
                        new RadifSanadTasvieh
                        {
                            Factor = cacheToTasvieh,
                            MablaghTasviehAinFactor = fac.Mandeh
                        });
                }
                tasvieh.Radifha.AddRange(Copy);

                #region CreateDaryaftPardakhtNagdi

                // The receipt gets one cash item whose amount is the settlement's
                // MablaghDastoorDaryaftPardakht; with an amount of 0 no receipt is created for
                // this customer.
                var radifDaryaftPardakhtList = new EList<RadifSanadDaryaftPardakht>(new EList<RadifSanadDaryaftPardakht>(false));
                var currentNaghdi = new Naghdi();
                currentNaghdi.NoeVajh = NoeVajh.NaghdHesabSandoogh;
                currentNaghdi.Mablagh = tasvieh.MablaghDastoorDaryaftPardakht;

                if (currentNaghdi.Mablagh!=0)
                {

                    currentNaghdi.BeginChanges();

                    currentNaghdi.SaveDate = DateTime.Now;
                    currentNaghdi.Validate();

                    // A failed validation here, on the receipt, or in Confirm returns from the
                    // whole method, so later customers are not processed and the final refresh
                    // does not run.
                    if (!currentNaghdi.IsValid)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            PersianRadWindow.SaveError(currentNaghdi);
                        }));
                        return;
                    }

                    currentNaghdi.AcceptChanges();

                    radifDaryaftPardakhtList.Add(currentNaghdi);

                    var daryaft = CreateAndSetTasviehGheyrNaghdi(radifDaryaftPardakhtList, tasvieh);

                    daryaft.Validate();
                    if (!daryaft.IsValid)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            PersianRadWindow.ShowErrors(daryaft);
                        }));
                        return;
                    }

                    try
                    {
                        // Confirm runs inside UnitOfWork.Run; only ValidationException is caught
                        // here.
                        UnitOfWork.Run(() => daryaft.Confirm());
                    }
                    catch (ValidationException valex)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            PersianRadWindow.Error(valex.Message, null);
                        }));
                        LogManager.Instance.LogError(new LogData(Forooshgah.Common.LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_TasviehHesabDaryaftPardakhtViewModel), MethodBase.GetCurrentMethod().Name, valex.Message, valex.StackTrace));
                        return;
                    }
                }
                #endregion
            }
            // Re-runs the search over all accounts so that the list shows the new balances.
            SearchAsync(0);
        }


        /// <summary>
        /// ایجاد و تسویه سند دریافت پرداخت به صورت غیر نقدی
        /// </summary>
        /// <param name="currentSanadTasvieh"></param>
        /// <param name="list"></param>
        public SanadDaryaftPardakht CreateAndSetTasviehGheyrNaghdi(EList<RadifSanadDaryaftPardakht> list,
            SanadTasvieh currentSanadTasvieh)
        {
            // The receipt comes from the settlement itself; its type is set to a settlement
            // receipt, its first party is the logged-in cashier, and the given cash rows are
            // added.
            var sanadDaryaftPardakht = currentSanadTasvieh.Daryaft();
            sanadDaryaftPardakht.NoeSanad = NoeSanad.TasviehHesabDaryaftPardakht;
            sanadDaryaftPardakht.TarafAval = (TarafHesab)ForooshgahContext.LoggedInSandooghdar;

            sanadDaryaftPardakht.Radifha.AddRange(list);
            return sanadDaryaftPardakht;
        }

        /// <summary>
        /// نمایش "مانده گردش مالی" بر حسب طرف حساب
        /// </summary>
        /// <param name="obj"></param>
        private void SearchOnMoroorGardeshMaliTarafHesabAction(object obj = null)
        {
            // A null parameter, or an account without a value, gives ID 0 and so lists all
            // accounts; for example, an account with ID 15 limits the search to 15.
            PresentMoshtarianEtebari(((TarafHesab)obj)?.ID??0);
        }

        #region Report

        /// <summary>
        /// بارگذاری گزارشات و پردادش و تبدیل آن به فرمت قابل ویرایش
        /// </summary>
        /// <param name="reportName"></param>
        /// <returns></returns>
        public byte[] GetFactorReportTemp(string reportName)
        {
            // Reads the embedded .mrt resource, compiles and renders it against the application's
            // SQL connection, and returns the rendered bytes. It also writes them to a .tmp file
            // in the report folder, for example MoshtarianEtebariListReport.mrt becomes
            // MoshtarianEtebariListReport.tmp.
            if (!Directory.Exists(FactorService.ReportFolder))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }

            var filePath = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));

            byte[] reportData = null;

            // Removes any earlier temp copy; File.Delete does not throw when the file is missing.
            File.Delete(filePath);

            using (var reportStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                reportData = new byte[reportStream.Length];
                reportStream.Read(reportData, 0, reportData.Length);
            }

            StiReport report = new StiReport();
            report.Load(reportData);
            report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            report.Compile();
            report.Render();
            reportData = report.SaveToByteArray();


            File.WriteAllBytes(filePath, reportData);

            return reportData;

        }

        /// <summary>
        /// Builds the table the report binds to. Columns are named column1, column2 and so on, one
        /// for each reflected property of the collection type, and then column3 to column5 and
        /// TarikhShamsi are added. Each row is filled by position: full name, unsettled credit,
        /// credit limit, remaining credit, code and today's Persian date. A null list yields an
        /// empty table with no columns.
        /// </summary>
        private DataTable ConvertListToDataTable(ObservableCollection<MoshtarianEtebariModel> list)
        {
            // new DataTable.
            DataTable table = new DataTable("ListBedehkaran");
            if (list != null)
            {

                PropertyInfo[] info = list.GetType().GetProperties();
                for (int count = 0; count < info.Count(); count++)
                {
                    table.Columns.Add(string.Format("column{0}", count + 1));
                }
                table.Columns.Add("column3");
                table.Columns.Add("column4");
                table.Columns.Add("column5");
                table.Columns.Add("TarikhShamsi");
               
                // iterate through every object in the list.
                foreach (MoshtarianEtebariModel item in list)
                {
                    table.Rows.Add(item.Nam + " " + item.NamKhanevadegi, item.EtebariTasviehNashodeh, item.MizanEtebar, item.MandehEtebar, item.Code, new PersianDate(DateTime.Now).ToDateString());
                }
            }
            return table;
        }

        public string ReportPrinter { get; set; }

        public short ReportCount { get; set; }




        #endregion
        /// <summary>
        /// Loads the rendered template and registers the current list and the RialToman variable.
        /// The user's print settings then decide between a WPF preview and a print dialog that uses
        /// the stored printer and copy count.
        /// </summary>
        private void PrintAction(object obj)
        {

            try
            {
                var reportData = GetFactorReportTemp(ReportName);
                var report = new StiReport();
                report.Load(reportData);
                report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                report.Compile();
                report.RegData(ConvertListToDataTable(MoshtarianEtebari));
                report["RialToman"] = App.RialToToman;
                PrintSettings userSettings;
                using (var handler = new SessionHandler())
                {
                    userSettings = handler.Session.GetUserSettings<PrintSettings>();
                }

                if (userSettings.PrintPriviewReportActive)
                {
                    // In preview mode the method returns here, so the main window is not
                    // refocused.
                    report.ShowWithWpf((Window)Application.Current.MainWindow, true);
                    return;
                }
                else
                {
                    report.Render();
                    // This is a static viewer option, so the change affects viewers opened later
                    // as well.
                    Stimulsoft.Report.StiOptions.Viewer.Windows.ShowOpenButton = false;
                    // Printing from the compiled report is routed to CompiledReport_Printing,
                    // which reads ReportPrinter and ReportCount; that is why both are stored on
                    // the view model first.
                    report.CompiledReport.Printing += CompiledReport_Printing;
                    ReportPrinter = userSettings.ReportPrinter;
                    ReportCount = (short)userSettings.TedadPrintReport;
                    WindowDialogService dialog = new WindowDialogService();
                    PrintViewModel dataContext = new PrintViewModel(report, ReportPrinter, ReportCount, null, null);
                    dialog.ShowDialog("چاپ", dataContext, false, false, true, ResizeMode.CanResizeWithGrip, WindowState.Normal);
                }

                Application.Current.MainWindow.Focus();
            }
            catch (Exception ex1)
            {
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex1);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید", null);
            }
        }
        /// <summary>
        /// Clears the sender's copy count and printer name and sets its dialog result to Abort. It
        /// then opens the print dialog with the stored printer and count, and closes the first open
        /// window whose type name matches the Stimulsoft WPF viewer window.
        /// </summary>
        private void CompiledReport_Printing(object sender, EventArgs e)
        {
            var r = sender as StiReport;
            r.PrinterSettings.Copies = 0;
            r.PrinterSettings.PrinterName = "";
            r.PrinterSettings.PrintDialogResult = System.Windows.Forms.DialogResult.Abort;
            WindowDialogService dialog = new WindowDialogService();
            PrintViewModel dataContext = new PrintViewModel(r, ReportPrinter, ReportCount, null, null);
            dialog.ShowDialog("چاپ", dataContext, false, false, true, ResizeMode.CanResizeWithGrip, WindowState.Normal);

            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    window.Close();
                    break;
                }
            }
        }

        #endregion
    }
}
