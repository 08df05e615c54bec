/*
 * Backs a report screen over SanadDaryaftPardakht vouchers, filtered by account party, NoeSanad,
 * date range, cashier and the Babat title. SearchCommand runs the query on a worker task while
 * IsBusy is set. Each voucher becomes a HaziehDaramad row whose Majmoo goes to Hazineh for a
 * Pardakht or to Daramad for a Daryaft, and the rows are stored in SanadList. PrintCommand turns
 * SanadList into an eight-column DataTable, feeds it to an embedded Stimulsoft template, and
 * either previews it or opens a print dialog built from the user's saved print settings. Choosing
 * a DorehMali resets the dates and reruns the search.
 */
using Arash;
using Commons.Foundation;
using Forooshgah;
using Forooshgah.Common;
using Forooshgah.Converter;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight;
using Mercury.Framework;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.ViewModel.Report
{
    internal class HazinehDaramadReportViewModel : ViewModel
    {

        TarafHesabBirooni _selectedTarafHesab;
        DateTime _fromDate;
        DateTime _toDate;
        List<HaziehDaramad> _sanadList;
        decimal _jamMablagh;
        List<NoeSanad> _noeSanadList;
        List<string> _babatSource;
        string _selectedNoeSanad;
        string _selectedBabte;
        private bool _isBusy;
        private string _busyContent;
        public override bool HasPermission
        {
            // The screen is offered only to users holding the HazinehDaramad permission.
            get { return PermissionHandler.HasPermission(Helper.Permissions.HazinehDaramad); }
        }

        public HazinehDaramadReportViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(HazinehDaramadReportAction);
            PrintCommand = new FrooshgahRelayCommand(PrintHazinehDaramadAction);
            FromDate = System.DateTime.Today;
            ToDate = System.DateTime.Today;
            // GetReportDatePeriod writes the backing fields directly, so it replaces the dates of
            // today set just above without raising PropertyChanged.
            PublicFunctions.GetReportDatePeriod(out _fromDate, out _toDate);
            HelpIndexing.Index = HelpIndedx.HazinehDaramad;
            // Each DorehMali selection from the main window reloads the date period and reruns the
            // search, as long as this view model exists.
            MainWindowViewModel.DoreMaliSelected += SelectDoreMaliAction;
            MainViewModel.UpdateMajmoo();
            // Both voucher kinds are offered; when none is selected, the search uses this whole
            // list.
            NoeSanadList = new List<NoeSanad>() { NoeSanad.Daryaft, NoeSanad.Pardakht };
            // These are the same Onvan values that the SelectedBabate filter matches against.
            BabatSource = ForooshgahContext.NoeDaryaftPardakht.Select(x => x.Onvan).ToList();
            BusyContent = "در حال خواندن اطلاعات";

        }
        private void SelectDoreMaliAction(DorehMali obj)
        {
            // The fields are set by out parameters and bypass Set, so the two notifications below
            // are raised by hand to refresh the bound date pickers.
            PublicFunctions.GetReportDatePeriod(out _fromDate, out _toDate);
            RaisePropertyChanged("FromDate");
            RaisePropertyChanged("ToDate");
            HazinehDaramadReportAction();
        }
        public FrooshgahRelayCommand PrintCommand { get; set; }
        public FrooshgahRelayCommand SearchCommand { get; set; }

        public TarafHesabBirooni SelectedTarafHesab
        {
            get
            {
                return _selectedTarafHesab;
            }
            set
            {
                Set(ref _selectedTarafHesab, value, "SelectedTarafHesab");

            }
        }
        public List<TarafHesab> TarafHesabList
        {
            get
            {
                // All TarafHesab rows are loaded into memory before filtering; central-fund
                // accounts and those of Type "HesabBanki" are left out of the list.
                return ForooshgahContext.TarafHesab.ToList().Where(item => !item.IsSandooghMarkazi && item.Type != "HesabBanki").ToList();
            }
        }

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

        public List<HaziehDaramad> SanadList
        {
            get
            {
                return _sanadList;
            }
            set
            {
                Set(ref _sanadList, value, "SanadList");

            }
        }

        public decimal JamMablagh
        {
            get
            {
                return _jamMablagh;
            }
            set
            {
                Set(ref _jamMablagh, value, "JamMablagh");

            }
        }
        public List<NoeSanad> NoeSanadList
        {
            get
            {
                return _noeSanadList;
            }
            set
            {
                Set(ref _noeSanadList, value, "NoeSanadList");

            }
        }
        public List<String> BabatSource
        {
            get
            {
                return _babatSource;
            }
            set
            {
                Set(ref _babatSource, value, "BabatSource");

            }
        }
        public string SelectedNoeSanad
        {
            get
            {
                return _selectedNoeSanad;
            }
            set
            {
                Set(ref _selectedNoeSanad, value, "SelectedNoeSanad");

            }
        }

        public string SelectedBabate
        {
            get
            {
                return _selectedBabte;
            }
            set
            {
                Set(ref _selectedBabte, value, "SelectedBabate");

            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value, "IsBusy"); }

        }
        public string BusyContent
        {
            get { return _busyContent; }
            set { Set(ref _busyContent, value, "BusyContent"); }
        }

        /// <summary>
        /// Runs the query off the UI thread and holds IsBusy until it ends; any exception,
        /// including the one rethrown by the query method, goes to ExceptionHandler and the busy
        /// state is still cleared.
        /// </summary>
        private async void HazinehDaramadReportAction(object obj = null)
        {
            IsBusy = true;
            try
            {
                await Task.Run(() => HazinehDaramadReportAsync());
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void HazinehDaramadReportAsync()
        {
            // The query stays an IQueryable so that each filter below is added to one database
            // query, which runs only at ToList.
            IQueryable<SanadDaryaftPardakht> query = ForooshgahContext.SanadDaryaftPardakht;
            List<NoeSanad> _noeEnteghalList = new List<NoeSanad>();
            var converter = new LocalizationConverter();
            // SelectedNoeSanad holds the localized display text, so
            // LocalizationConverter.ConvertBack turns it back into a NoeSanad value; with no
            // selection both kinds pass.
            if (SelectedNoeSanad == null)
                _noeEnteghalList.AddRange(NoeSanadList);
            else
                _noeEnteghalList.Add((NoeSanad)converter.ConvertBack(SelectedNoeSanad, typeof(NoeSanad), null, null));
            if (SelectedTarafHesab != null)
            {
                // A voucher matches if the chosen party is on either side, TarafAval or
                // TarafMoghabel; a null side is skipped.
                query = query.Where(sanad => (!(sanad.TarafAval == null) && sanad.TarafAval.ID == SelectedTarafHesab.ID) || (!(sanad.TarafMoghabel == null) && sanad.TarafMoghabel.ID == SelectedTarafHesab.ID));
            }
            // Both date bounds are inclusive and are read from the fields, so a period set by
            // GetReportDatePeriod applies; the end date takes its whole day. Vouchers with no Tarikh
            // are always excluded.
            var toDateEnd = _toDate.Date.AddDays(1);
            query = query.Where(sanad => _noeEnteghalList.Contains((NoeSanad)sanad.NoeSanad) && sanad.Tarikh!=null&& (((DateTime)sanad.Tarikh) >= _fromDate && ((DateTime)sanad.Tarikh) < toDateEnd));
            // Users who are not IsSarparast see only vouchers they registered themselves as
            // Sandooghdar.
            if (!ForooshgahContext.LoggedInSandooghdar.IsSarparast)
            {
                query = query.Where(u => u.Sandooghdar.UserID == ForooshgahContext.LoggedInSandooghdar.UserID);
            }
            if (!string.IsNullOrEmpty(SelectedBabate))
            {
                // Contains makes this a substring match, so a short Babat text can match several
                // titles.
                query = query.Where(x => x.NoeDaryaftPardakht.Onvan.Contains(SelectedBabate));
            }
            try
            {
                // Each voucher fills exactly one of the two amount columns: a Pardakht puts Majmoo
                // in Hazineh with Daramad 0, a Daryaft does the reverse, and any other subtype
                // gets 0 in both.
                SanadList =
                    (from s in query
                     select new HaziehDaramad()
                     {
                         ShomarehSanad = s.ShomarehSanad,
                         TarikhShamsi = s.TarikhShamsi,
                         TarafAval = s.TarafAval,
                         TarafMoghabel = s.TarafMoghabel,
                         NoeDaryaftPardakht = s.NoeDaryaftPardakht,
                         Tozihat = s.Tozihat,
                         Sandooghdar = s.Sandooghdar,
                         Hazineh = (s is Pardakht) ? s.Majmoo : 0,
                         Daramad = (s is Daryaft) ? s.Majmoo : 0,
                         NoeSanad = s.NoeSanad,
                     }
                    ).ToList();
            }
            catch (Exception ex)
            {
                // The failure is logged here and rethrown, so HazinehDaramadReportAction still
                // reports it to ExceptionHandler.
                Log.Logger.LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(Forooshgah.Common.LogExceptionID.ID_EnteghalListViewModel), MethodInfo.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Reads the named .mrt template from the assembly's embedded resources, attaches a SQL
        /// connection named "Connection", compiles and renders it, and returns the rendered bytes.
        /// The same bytes are also written to ReportFolder under the name with .mrt replaced by
        /// .tmp, and any earlier copy is deleted first.
        /// </summary>
        public byte[] GetFactorReportTemp(string reportName)
        {
            if (!Directory.Exists(FactorService.ReportFolder))
            {
                Directory.CreateDirectory(FactorService.ReportFolder);
            }
            string reportPath = Path.Combine(FactorService.ReportFolder, reportName.Replace(".mrt", ".tmp"));
            byte[] template = null;
            File.Delete(reportPath);
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(reportName))
            {
                template = new byte[stream.Length];
                stream.Read(template, 0, template.Length);
            }
            var r = new StiReport();
            r.Load(template);
            r.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
            r.Compile();
            r.Render();
            template = r.SaveToByteArray();
            File.WriteAllBytes(reportPath, template);
            return template;
        }
        private static DataTable ConvertListToDataTable(List<HaziehDaramad> list)
        {
            // New table.
            DataTable table = new DataTable("HazinehDaramad");

            PropertyInfo[] properties = list.GetType().GetProperties();
            // The table has eight positional columns, column1 to column8, so the values added to
            // each row must keep the order below.
            for (int i = 0; i < 8; ++i)
            {
                table.Columns.Add(string.Format("column{0}", i + 1));
            }
            foreach (HaziehDaramad y in list)
            {
                table.Rows.Add(
                   new object[] {
                     y.ShomarehSanad,
                     y.NoeSanad.ToString().GetLocalizedString(y.NoeSanad.GetType()),
                     y.TarikhShamsi,
                     y.TarafMoghabel == null ? string.Empty : y.TarafMoghabel.ToString(),
                     y.Hazineh,
                     y.Daramad,
                     y.NoeDaryaftPardakht.Onvan,
                     y.Tozihat
                   });
            }
            return table;
        }

        public string ReportPrinter { get; set; }
        public short ReportCount { get; set; }
        /// <summary>
        /// Adds the two split amounts to the voucher type so the projection in the search can fill
        /// them per row.
        /// </summary>
        public class HaziehDaramad : SanadDaryaftPardakht
        {
            public virtual decimal Hazineh { get; set; }
            public virtual decimal Daramad { get; set; }
        }

        /// <summary>
        /// This is the embedded-resource name of the template, which GetFactorReportTemp also uses
        /// to build the .tmp file name.
        /// </summary>
        string ReportName = "Forooshgah.Reports.HazinehDaramad.mrt";
        private void PrintHazinehDaramadAction(object obj)
        {
            try
            {
                // The template comes back already rendered once against the database; it is loaded
                // again here so the report rows can be bound before rendering.
                var template = GetFactorReportTemp(ReportName);
                var r = new StiReport();
                r.Load(template);
                r.Dictionary.Databases.Add(new StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));
                r.Compile();
                // The report is printed from SanadList as the last search left it, not from a
                // fresh query.
                r.RegData(ConvertListToDataTable(SanadList));
                // The chosen period and the current time are passed as Persian date strings, along
                // with App.RialToToman in the RialToman variable.
                r["AzTarikhPersian"] = new PersianDate(FromDate).ToDateString();
                r["TaTarikhPersian"] = new PersianDate(ToDate).ToDateString();
                r["TarikhShamsi"] = new PersianDate(System.DateTime.Now).ToDateString();
                r["RialToman"] = App.RialToToman;

                //printer settign
                PrintSettings settings;
                using (var sessionManager = new SessionHandler())
                {
                    settings = sessionManager.Session.GetUserSettings<PrintSettings>();

                }
                // With preview enabled, the WPF viewer is shown and the method returns early, so
                // the printer and ReportCount settings below are not applied.
                if (settings.PrintPriviewReportActive)
                {
                    r.ShowWithWpf(Application.Current.MainWindow, true);
                    return;
                }
                r.Render();
                ReportPrinter = settings.ReportPrinter;
                // TedadPrintReport is narrowed to short because PrintViewModel takes the copy
                // count as a short.
                ReportCount = (short)settings.TedadPrintReport;
                var ds = new WindowDialogService();
                var vm = new PrintViewModel(r, ReportPrinter, ReportCount);
                ds.ShowDialog("چاپ", vm);
                Application.Current.MainWindow.Focus();
            }
            catch (Exception ex)
            {
                // The exception window is turned off only while this error is handled, so the user
                // sees the printing message below instead, and the flag is then set back.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
            }
        }


    }
}
