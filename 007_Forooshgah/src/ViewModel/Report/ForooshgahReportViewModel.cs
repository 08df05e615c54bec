/*
 * Drives a store report screen with three report kinds picked by ReportType: Kholaseh rows per
 * document type, a factor grid run by ForooshReportGridViewModel, and an item grid run by
 * KardexTedadiRialiKalaViewModel. The filter choices are kept in bindable properties: time mode,
 * dates, Shobeh, Anbar, Sandooghdar, document types and state flags. SearchAsync turns the time
 * mode into a concrete date range and then hands off to the selected report kind. For Kholaseh,
 * BuildFirstLevel queries the matching documents off the UI thread. BuildFirstLevelPerType loads
 * their linked Daryaft and Pardakht records in batches and totals them, and SearchAsync folds the
 * resulting rows into one set of net totals. PrintAction later reuses the last rows, the last
 * range and those totals to fill a Stimulsoft template, or passes printing to the child view model
 * for the other two kinds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Arash;
using Commons.Foundation;
using Commons.Reactive;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.View;
using Forooshgah.View.Report;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight;
using Mercury.Framework;
using PersianRadWindow = Forooshgah.Helper.PersianRadWindow;

namespace Forooshgah.ViewModel.Report
{
    /// <summary>
    /// The constructor subscribes to MainWindowViewModel.DoreMaliSelected, so choosing a DorehMali
    /// resets the dates and reruns the search.
    /// </summary>
    class ForooshgahReportViewModel : ViewModel
    {

        public FrooshgahRelayCommand SearchCommand { get;set; }

        public FrooshgahRelayCommand NavigateCommand { get;set; }

        public FrooshgahRelayCommand PrintCommand { get; set; }
        public FrooshgahRelayCommand ExportToExcelCommand { get; set; }

        /// <summary>
        /// When true, date filtering in BuildFirstLevel and in the item-grid search uses
        /// TarikhFactorAsli where a document has one, instead of Tarikh.
        /// </summary>
        bool _isTarikhAsli;

        public bool IsTarikhAsli
        {
            get { return _isTarikhAsli; }
            set { Set(ref _isTarikhAsli, value); }
        }

        /// <summary>
        /// Gates the screen on the ForooshgahReport permission.
        /// </summary>
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.ForooshgahReport); }
        }

        /// <summary>
        /// Kholaseh is 1, TafsiliFactor is 2 and TafsiliKala is 3, matching the integer cases of
        /// ReportType in SearchAsync and PrintAction.
        /// </summary>
        public enum ReportTypeEnum
        {
            Kholaseh = 1,
            TafsiliFactor,
            TafsiliKala
        }

        /// <summary>
        /// Set once at the end of the constructor; BuildFirstLevel returns null while it is false.
        /// </summary>
        readonly bool _formLoaded;

        /// <summary>
        /// Passed to the item-grid search; it is set to the first entry of ForooshgahContext.Arz,
        /// or to null when there is none.
        /// </summary>
        public Arz _selectedArz;

        /// <summary>
        /// Loaded once in the constructor. A null SelectedSandooghdar means no Sandooghdar filter,
        /// and then ID 0 is passed to the item search and to the export.
        /// </summary>
        List<Karmand> _sandooghdarList;
        public List<Karmand> SandooghdarList
        {
            get { return _sandooghdarList; }
            set { Set(ref _sandooghdarList, value); }
        }
        Karmand _selectedSandooghdar;

        public Karmand SelectedSandooghdar
        {
            get { return _selectedSandooghdar; }
            set { Set(ref _selectedSandooghdar, value); }
        }

        List<NoeSanad> _noeFactorList;
        /// <summary>
        /// BuildFirstLevel filters on these document types and emits one row per entry, in list
        /// order.
        /// </summary>
        public List<NoeSanad> NoeFactorList
        {
            get { return _noeFactorList; }
            set
            {
                // A value containing NoeSanad.AnyType is a toggle request, not a replacement: the
                // first other entry in it is added to the current list if absent, or removed if
                // present, and then the loop stops. Example: current {FactorForooshMoshtari,
                // FactorKharidAzForooshandeh} with value {AnyType, FactorKharidAzForooshandeh}
                // leaves {FactorForooshMoshtari}.
                if (value.Contains(NoeSanad.AnyType))
                {
                    foreach (NoeSanad noeSanad in value)
                    {
                        if (noeSanad != NoeSanad.AnyType)
                        {
                            if (_noeFactorList.Contains(noeSanad))
                                _noeFactorList.Remove(noeSanad);
                            else
                                _noeFactorList.Add(noeSanad);
                            break;
                        }
                    }
                }
                else
                {
                    // Without AnyType, the incoming list replaces the current one by reference.
                    _noeFactorList = value;
                }
                // Raised by hand because the toggle branch changes the existing list in place,
                // which a Set call would not report.
                RaisePropertyChanged("NoeFactorList");
            }
        }

        /// <summary>
        /// Read by BuildFirstLevel's query and passed to the factor-grid filter; when true,
        /// documents with State 1 are accepted.
        /// </summary>
        bool _talighShodehHa;
        public bool TalighShodehHa
        {
            get { return _talighShodehHa; }
            set { Set(ref _talighShodehHa, value); }
        }

        bool _talighNashodehHa;
        public bool TalighNashodehHa
        {
            get { return _talighNashodehHa; }
            set { Set(ref _talighNashodehHa, value); }
        }

        /// <summary>
        /// When true, BuildFirstLevel also accepts documents with State 5; the value is passed to
        /// the factor-grid filter as well.
        /// </summary>
        bool _ebtalShodehHa;
        public bool EbtalShodehHa
        {
            get { return _ebtalShodehHa; }
            set { Set(ref _ebtalShodehHa, value); }
        }

        bool _ebtalNaShodehHa;
        public bool EbtalNaShodehHa
        {
            get { return _ebtalNaShodehHa; }
            set { Set(ref _ebtalNaShodehHa, value); }
        }

        /// <summary>
        /// When true, BuildFirstLevel accepts closed State 3 documents whose VazeyatTasvieh is
        /// Tasvieh.
        /// </summary>
        bool _tasviehShodehHa;
        public bool TasviehShodehHa
        {
            get { return _tasviehShodehHa; }
            set { Set(ref _tasviehShodehHa, value); }
        }

        /// <summary>
        /// Same as TasviehShodehHa, but for closed State 3 documents whose VazeyatTasvieh is
        /// BaghiMandeh.
        /// </summary>
        bool _tasviehNaShodehHa;
        public bool TasviehNaShodehHa
        {
            get { return _tasviehNaShodehHa; }
            set { Set(ref _tasviehNaShodehHa, value); }
        }

        /// <summary>
        /// Chooses how SearchAsync builds the date range. It starts as Today and switches to
        /// Between whenever FromDate or ToDate is set through its property.
        /// </summary>
        ForooshReportGridViewModel.SearchTimeTypeEnum _searchTimeType;
        public ForooshReportGridViewModel.SearchTimeTypeEnum SearchTimeType
        {
            get { return _searchTimeType; }
            set { Set(ref _searchTimeType, value); }
        }
        string _searchText = "";

        Anbar _selectedAnbar;

        /// <summary>
        /// Net totals across all Kholaseh rows. Each Kholaseh search zeroes and reuses the same
        /// instance, and PrintAction reads it.
        /// </summary>
        KholasehForooshgahReportFirstLevel _kholasehForooshgahReportFirstLevelSanad;
        /// <summary>
        /// SearchAsync clears and refills this one instance rather than replacing it.
        /// </summary>
        EList<ForooshgahReportFirstLevel> _sanadList;
        /// <summary>
        /// Sets the defaults before any search runs: both dates are today, the four factor document
        /// types are selected and the time mode is Today. It also loads the Sandooghdar list, the
        /// commands, the default Anbar, both child view models and the first Arz.
        /// </summary>
        public ForooshgahReportViewModel()
        {
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;
            _noeFactorList = new List<NoeSanad>
            {
                NoeSanad.FactorForooshMoshtari,
                NoeSanad.FactorBargashtAzForosh,
                NoeSanad.FactorKharidAzForooshandeh,
                NoeSanad.FactorEvaztKharid
            };

            // The switch below turns this initial selection into flags. TalighShodeh and
            // TalighNashodeh are not in it, so those two flags start false.
            var factorStateList = new List<ForooshReportGridViewModel.FactorState>
            {
                ForooshReportGridViewModel.FactorState.TasviehShodeh,

                ForooshReportGridViewModel.FactorState.EbtalNaShodeh,
                ForooshReportGridViewModel.FactorState.TasviehNaShodeh,
                ForooshReportGridViewModel.FactorState.EbtalShodeh
            };
            _searchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.Today;

            _sandooghdarList = ForooshgahContext.SandooghdarHaBeJozSandooghMarkazi.ToList();
            SearchCommand = new FrooshgahRelayCommand(Search);
            PrintCommand = new FrooshgahRelayCommand(PrintAction);
            ExportToExcelCommand = new FrooshgahRelayCommand(ExportToExcelAction);
            // This view model keeps receiving DorehMali changes for as long as the event source
            // holds this handler.
            MainWindowViewModel.DoreMaliSelected += SelectDoreMaliAction;

            if (factorStateList != null)
            {
                foreach (var state in factorStateList)
                {
                    switch (state)
                    {
                        case ForooshReportGridViewModel.FactorState.TalighShodeh:
                            _talighShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.TalighNashodeh:
                            _talighNashodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.EbtalShodeh:
                            _ebtalShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.EbtalNaShodeh:
                            _ebtalNaShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.TasviehShodeh:
                            _tasviehShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.TasviehNaShodeh:
                            _tasviehNaShodehHa = true;
                            break;
                    }
                }
            }
            else
            {
                _tasviehShodehHa = true;
                _tasviehNaShodehHa = true;
            }
            // Marks construction as complete so that BuildFirstLevel will run.
            _formLoaded = true;
            _selectedAnbar = PublicFunctions.GetDefaultAnbar();
            _kardexTedadiRialiKalaViewModel = new KardexTedadiRialiKalaViewModel(true);
            _forooshReportGridViewModel = new ForooshReportGridViewModel();
            _selectedArz = ForooshgahContext.Arz.FirstOrDefault();
            _sanadList = new EList<ForooshgahReportFirstLevel>();
        }
        /// <summary>
        /// Passes export to the item-grid child view model, with the selected Sandooghdar's ID, or
        /// 0 when none is selected.
        /// </summary>
        void ExportToExcelAction(object obj)
        {
            KardexTedadiRialiKalaViewModel.ExportToExcelOnKardexTedadiRialiKalaAction(SelectedSandooghdar != null ? SelectedSandooghdar.ID : 0);
        }
        /// <summary>
        /// Runs when MainWindowViewModel raises DoreMaliSelected.
        /// </summary>
        void SelectDoreMaliAction(DorehMali obj)
        {
            // Writes the backing fields directly, so the FromDate and ToDate setters don't run and
            // SearchTimeType stays as it was. The two notifications below take the place of those
            // setters.
            PublicFunctions.GetReportDatePeriod(out _fromDate, out _toDate);
            RaisePropertyChanged("FromDate");
            RaisePropertyChanged("ToDate");
            // Reruns the current report with the time mode unchanged; the new dates only matter if
            // that mode is Between.
            Search(null);
        }

        /// <summary>
        /// Read from configuration on every get.
        /// </summary>
        public bool IsChandAnbareh
        {
            get
            {
                return ConfigHelper.GetChandAnbareh();
            }
        }

        /// <summary>
        /// Fetched from PublicFunctions.GetAllowedAnbars on every get. In BuildFirstLevel, an Anbar
        /// with ID -1 turns off the Anbar filter.
        /// </summary>
        public List<Anbar> AnbarList
        {
            get { return PublicFunctions.GetAllowedAnbars(); }
        }


        public Anbar SelectedAnbar
        {
            get
            {
                return _selectedAnbar;
            }
            set
            {
                Set(ref _selectedAnbar, value);
            }
        }
        public KholasehForooshgahReportFirstLevel KholasehForooshgahReportFirstLevelSanad
        {
            get
            {
                return _kholasehForooshgahReportFirstLevelSanad;
            }
            set
            {
                Set(ref _kholasehForooshgahReportFirstLevelSanad, value);
            }
        }
        public EList<ForooshgahReportFirstLevel> SanadList
        {
            get
            {
                return _sanadList;
            }
            set
            {
                Set(ref _sanadList, value);
            }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                Set(ref _searchText, value);
                // Every change starts a search at once. SearchAsync drops the call if a search is
                // already running, so text typed during a search only takes effect on the next
                // one.
                SearchAsync(null);
            }
        }

        DateTime _fromDate;
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                Set(ref _fromDate, value);
                // Editing either date switches the mode to Between, so SearchAsync uses the edited
                // range instead of a preset one.
                SearchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.Between;
            }
        }
        DateTime _toDate;
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                Set(ref _toDate, value);
                SearchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.Between;
            }
        }

        /// <summary>
        /// Keeps SearchAsync runs from overlapping and drives the busy indicator; SearchAsync's
        /// finally block resets it.
        /// </summary>
        bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        string _busyContent;
        public string BusyContent
        {
            get { return _busyContent; }
            set { Set(ref _busyContent, value); }
        }

        KardexTedadiRialiKalaViewModel _kardexTedadiRialiKalaViewModel;
        public KardexTedadiRialiKalaViewModel KardexTedadiRialiKalaViewModel
        {
            get { return _kardexTedadiRialiKalaViewModel; }
            set { Set(ref _kardexTedadiRialiKalaViewModel, value); }
        }

        ForooshReportGridViewModel _forooshReportGridViewModel;
        public ForooshReportGridViewModel ForooshReportGridViewModel
        {
            get { return _forooshReportGridViewModel; }
            set { Set(ref _forooshReportGridViewModel, value); }
        }


        decimal _sarjamSum;
        public decimal SarjamSum
        {
            get { return _sarjamSum; }
            set { Set(ref _sarjamSum, value); }
        }

        decimal _jamBahayeKolSum;
        public decimal JamBahayeKolSum
        {
            get { return _jamBahayeKolSum; }
            set { Set(ref _jamBahayeKolSum, value); }
        }
        /// <summary>
        /// The most recent Saturday at midnight, with Saturday as the week's first day. Saturday
        /// maps to 0 days back, and every other day maps to its DayOfWeek value plus one. Example:
        /// a Wednesday (DayOfWeek 3) goes back 4 days to Saturday, and a Friday (5) goes back 6.
        /// </summary>
        DateTime FirstDayOfWeek
        {
            get
            {
                var dayOfWeek = DateTime.Now.DayOfWeek;
                var dayOfWeekNumber = dayOfWeek == DayOfWeek.Saturday ? 0 : (int)dayOfWeek + 1;
                return DateTime.Now.Date.AddDays(-1 * dayOfWeekNumber);
            }
        }
        bool _ebtalEnable;

        public bool EbtalEnable
        {
            get { return _ebtalEnable; }
            set { Set(ref _ebtalEnable, value); }
        }
        bool _changeStateVisibility;

        public bool ChangeStateVisibility
        {
            get { return _changeStateVisibility; }
            set { Set(ref _changeStateVisibility, value); }
        }

        bool _peresentButtonVisibility;

        public bool PeresentButtonVisibility
        {
            get { return _peresentButtonVisibility; }
            set { Set(ref _peresentButtonVisibility, value); }
        }
        /// <summary>
        /// Starts at 1 (Kholaseh). Null assignments are ignored, so the previous report kind stays
        /// selected.
        /// </summary>
        int? _reportType = 1;
        public int? ReportType
        {
            get { return _reportType; }
            set
            {
                if (value == null) return;
                Set(ref _reportType, value);
            }
        }
        /// <summary>
        /// Walks back one day at a time from now, starting with today, until characters 8 and 9 of
        /// PersianDateUtil.GetPersianDate(date, false) parse as 1. It returns that day with the
        /// current time of day, and callers take .Date. If today already gives 1, it returns after
        /// a single check.
        /// </summary>
        public DateTime FirstDateOfMonth
        {
            get
            {
                var n = -1;
                var i = 0;
                var date = DateTime.Now;
                while (n != 1)
                {
                    date = DateTime.Now.AddDays(i);
                    n = int.Parse(PersianDateUtil.GetPersianDate(date, false).Substring(8, 2));
                    i--;
                }
                return date;
            }
        }
        /// <summary>
        /// Only used when App.ShobehJari is -1; a null value then means -1, which is no Shobeh
        /// filter.
        /// </summary>
        private VahedSenfi selectedShobeh;

        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set { Set(ref selectedShobeh, value); }
        }

        /// <summary>
        /// Command handler. SearchAsync ignores the argument and reads every filter from
        /// properties.
        /// </summary>
        void Search(object value)
        {
            SearchAsync(_searchText);
        }

        /// <summary>
        /// The last Kholaseh rows built by SearchAsync. PrintAction prints these, and stops
        /// silently while this is null.
        /// </summary>
        List<ForooshgahReportFirstLevel> _firstLevel;

        /// <summary>
        /// The range computed by the last SearchAsync run; PrintAction prints it in the report
        /// header.
        /// </summary>
        private DateTime searchFromDate;
        private DateTime searchToDate;

        /// <summary>
        /// Declared async void so property setters and commands can fire it; no Task is returned
        /// for a caller to await or observe. The code after each await resumes on the calling
        /// context.
        /// </summary>
        async void SearchAsync(object obj = null)
        {
            // Drops the call while an earlier search is still running.
            if (IsBusy) return;

            var dorehMaliJari = PublicFunctions.DorehMaliJari;
            DateTime? dorehMaliShoro = null;
            DateTime? dorehMaliPayan = null;
            if (dorehMaliJari != null)
            {
                dorehMaliShoro = dorehMaliJari.TarikhShoro;
                dorehMaliPayan = dorehMaliJari.TarikhPayan;
            }

            // If there is no current DorehMali with both dates, it shows an error and stops before
            // any query.
            if (!dorehMaliShoro.HasValue || !dorehMaliPayan.HasValue)
            {
                PersianRadWindow.Error("سال مالی جاری یافت نشد");
                IsBusy = false;
                return;
            }

            // The default range runs from today at midnight to 23:59, which is the next midnight
            // minus one minute. The switch below overrides this per mode, and an unknown mode
            // keeps it.
            searchFromDate = DateTime.Today.Date;
            searchToDate = DateTime.Today.Date.AddDays(1).AddMinutes(-1);

            switch (SearchTimeType)
            {

                case ForooshReportGridViewModel.SearchTimeTypeEnum.Today:
                    searchFromDate = DateTime.Today.Date;
                    searchToDate = DateTime.Today.Date.AddDays(1).AddMinutes(-1);
                    break;
                case ForooshReportGridViewModel.SearchTimeTypeEnum.ThisWeek:
                    searchFromDate = FirstDayOfWeek.Date;
                    searchToDate = DateTime.Today.Date.AddDays(1).AddMinutes(-1);
                    break;
                case ForooshReportGridViewModel.SearchTimeTypeEnum.ThisMonth:
                    searchFromDate = FirstDateOfMonth.Date;
                    searchToDate = DateTime.Today.Date.AddDays(1).AddMinutes(-1);
                    break;
                // Ends at 23:59 on the DorehMali's last day.
                case ForooshReportGridViewModel.SearchTimeTypeEnum.ThisSalMali:
                    searchFromDate = dorehMaliShoro.Value.Date;
                    searchToDate = dorehMaliPayan.Value.Date.AddDays(1).AddMinutes(-1);
                    break;
                // Uses the user's dates as entered, time parts included; the Kholaseh query
                // compares by .Date only.
                case ForooshReportGridViewModel.SearchTimeTypeEnum.Between:
                    searchFromDate = _fromDate;
                    searchToDate = _toDate;
                    break;
                default:
                    break;

            }

            BusyContent = "در حال پردازش اطلاعات";
            IsBusy = true;

            try
            {
            // Dispatches on ReportType 1, 2 or 3. Any other value does nothing, but IsBusy is
            // still cleared.
            switch (ReportType)
            {
                case 1:
                    // Created once and then reused. Its four totals are zeroed before every run so
                    // that earlier results don't add up.
                    if (_kholasehForooshgahReportFirstLevelSanad == null)
                    {
                        _kholasehForooshgahReportFirstLevelSanad = new KholasehForooshgahReportFirstLevel();
                    }
                    _kholasehForooshgahReportFirstLevelSanad.JamNaghdi = 0;
                    _kholasehForooshgahReportFirstLevelSanad.JamKartkhan = 0;
                    _kholasehForooshgahReportFirstLevelSanad.JamChek = 0;
                    _kholasehForooshgahReportFirstLevelSanad.JamElamiehVarizBardasht = 0;
                    // The query runs on a thread-pool thread. For Shobeh, App.ShobehJari wins
                    // unless it is -1; after that comes the selected Shobeh's ID, and then -1 (all
                    // Shobeh) when none is selected.
                    _firstLevel = await Task.Run(() =>
                    {
                       return BuildFirstLevel("", dorehMaliJari, searchFromDate, searchToDate, App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1);
                    });

                    if (_firstLevel != null)
                    {

                        // Folds the per-type rows into net totals per column: Daryaft amounts are
                        // added and Pardakht amounts subtracted. Example: a row with
                        // JamDaryaftNaghdi 1000 and JamPardakhtNaghdi 300 adds 700 to JamNaghdi.
                        foreach (var item in _firstLevel)
                        {
                            _kholasehForooshgahReportFirstLevelSanad.JamNaghdi = _kholasehForooshgahReportFirstLevelSanad.JamNaghdi + item.JamDaryaftNaghdi;
                            _kholasehForooshgahReportFirstLevelSanad.JamKartkhan = _kholasehForooshgahReportFirstLevelSanad.JamKartkhan + item.JamDaryaftKart;
                            _kholasehForooshgahReportFirstLevelSanad.JamChek = _kholasehForooshgahReportFirstLevelSanad.JamChek + item.JamDaryaftChek;
                            _kholasehForooshgahReportFirstLevelSanad.JamElamiehVarizBardasht =
                                _kholasehForooshgahReportFirstLevelSanad.JamElamiehVarizBardasht + item.JamDaryaftElamiehVarizBardasht;
                            _kholasehForooshgahReportFirstLevelSanad.JamNaghdi = _kholasehForooshgahReportFirstLevelSanad.JamNaghdi - item.JamPardakhtNaghdi;
                            _kholasehForooshgahReportFirstLevelSanad.JamKartkhan = _kholasehForooshgahReportFirstLevelSanad.JamKartkhan - item.JamPardakhtKart;
                            _kholasehForooshgahReportFirstLevelSanad.JamChek = _kholasehForooshgahReportFirstLevelSanad.JamChek - item.JamPardakhtChek;
                            _kholasehForooshgahReportFirstLevelSanad.JamElamiehVarizBardasht =
                                _kholasehForooshgahReportFirstLevelSanad.JamElamiehVarizBardasht - item.JamPardakhtElamiehVarizBardasht;
                        }

                        // Cleared and refilled in place, so bindings to SanadList keep the same
                        // collection.
                        _sanadList.Clear();
                        SanadList.AddRange(_firstLevel);
                    }

                    // Needed because the totals object was changed rather than replaced, so no
                    // setter raised a notification.
                    RaisePropertyChanged("KholasehForooshgahReportFirstLevelSanad");
                    break;
                case 2:
                    // The factor grid does its own filtering. It gets the raw filters, the
                    // computed range and the same Shobeh rule as case 1.
                    _forooshReportGridViewModel.ApplyFilterOnFactors(SearchText, FirstDayOfWeek, SelectedAnbar, NoeFactorList, TasviehShodehHa, TasviehNaShodehHa, TalighShodehHa, EbtalShodehHa, SearchTimeType, searchFromDate, searchToDate, SelectedSandooghdar, _isTarikhAsli, App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1);
                    break;
                case 3:
                    // Hands the computed range to the item-grid child view model before its grid
                    // is cleared and refilled.
                    KardexTedadiRialiKalaViewModel.FromDate = searchFromDate;
                    KardexTedadiRialiKalaViewModel.ToDate = searchToDate;
                    KardexTedadiRialiKalaViewModel.KardexTedadiRialiKalaGridViewModel.ClearGrid();
                    // The search runs on a thread-pool thread, and RefreshGrid is called
                    // afterwards, back on the calling context.
                    await Task.Run(() =>
                    {
            KardexTedadiRialiKalaViewModel.KardexTedadiRialiKalaGridViewModel.SearchOnTafsiliKalaAction(SearchText, searchFromDate, searchToDate, SelectedAnbar, _selectedArz, App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1, -1, true, _isTarikhAsli, SelectedSandooghdar != null ? SelectedSandooghdar.ID : 0);
                    });

                    KardexTedadiRialiKalaViewModel.KardexTedadiRialiKalaGridViewModel.RefreshGrid();
                    break;
                default:
                    break;
            }
            }
            finally
            {
                // Runs after success, after failure and after every break, so an exception in any
                // report kind does not leave IsBusy set.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs off the UI thread, called from SearchAsync. It builds one query over
        /// DisposableAsnad and narrows it by date and Sandooghdar. It projects only the fields the
        /// totals need, then produces one ForooshgahReportFirstLevel per NoeFactorList entry, in
        /// that list's order. Returns null before construction has finished.
        /// </summary>
        List<ForooshgahReportFirstLevel> BuildFirstLevel(string searchText, DorehMali dorehMaliJari, DateTime fromDate,DateTime toDate,int shobehId)
        {
            if (!_formLoaded) return null;
            // An empty searchText argument falls back to the bound SearchText.
            if (!string.IsNullOrEmpty(SearchText) && string.IsNullOrEmpty(searchText))
                searchText = SearchText;
            var firstDayOfWeek = FirstDayOfWeek;
            // A document must pass several tests. The Anbar must match (skipped for ID -1) and the
            // Shobeh must match (skipped for -1). Its type must be in NoeFactorList, at least one
            // enabled state branch must accept it, its TarikhShamsi must contain the search text,
            // and it must belong to the current DorehMali. State 3 documents also need IsClosed
            // and a matching VazeyatTasvieh, while State 1 and State 5 documents pass on their
            // flag alone.
            var query =
                ForooshgahContext.DisposableAsnad
                    .Where(sanad =>
                        (SelectedAnbar.ID == -1 || sanad.AnbarID == SelectedAnbar.ID) &&
                        (shobehId == -1 || sanad.ShobehID == shobehId) &&
                        NoeFactorList.Contains((NoeSanad)sanad.NoeSanad) &&
                        (
                            ((int)sanad.State == 3 && (bool)sanad.IsClosed &&
                             ((VazeyatTasvieh?)sanad.VazeyatTasvieh == VazeyatTasvieh.Tasvieh) &&
                             _tasviehShodehHa)
                            || ((int)sanad.State == 3 && (bool)sanad.IsClosed &&
                                ((VazeyatTasvieh?)sanad.VazeyatTasvieh == VazeyatTasvieh.BaghiMandeh) &&
                                _tasviehNaShodehHa)
                            || ((int)sanad.State == 1 && _talighShodehHa)
                            || ((int)sanad.State == 5 && _ebtalShodehHa)
                        )
                        && sanad.TarikhShamsi != null && sanad.TarikhShamsi.Contains(searchText)
                        && sanad.DorehMaliID == dorehMaliJari.ID
                    );

            // With _isTarikhAsli, TarikhFactorAsli is used where present and Tarikh only when it
            // is null; otherwise Tarikh alone is used. Both tests compare calendar days, so an end
            // time of 23:59 still includes the whole final day.
            if (_isTarikhAsli)
            {
                query = query.Where(sanad => sanad.TarikhFactorAsli != null && ((DateTime)sanad.TarikhFactorAsli).Date >= fromDate.Date && ((DateTime)sanad.TarikhFactorAsli).Date <= toDate.Date || (sanad.TarikhFactorAsli == null && sanad.Tarikh != null &&     ((DateTime)sanad.Tarikh).Date >= fromDate.Date && ((DateTime)sanad.Tarikh).Date <= toDate.Date));
            }
            else
            {
                query = query.Where(sanad => sanad.Tarikh != null && ((DateTime)sanad.Tarikh).Date >= fromDate.Date && ((DateTime)sanad.Tarikh).Date <= toDate.Date);
            }

            // A null SelectedSandooghdar includes documents from every Sandooghdar.
            if (SelectedSandooghdar != null)
            {
                query = query.Where(sanad => sanad.SandooghdarID == SelectedSandooghdar.ID);
            }

            query = query.Where(sanad => sanad.DorehMaliID == dorehMaliJari.ID);

            // Runs the query once and groups the results in memory, keeping only the ID, SarJam,
            // Mandeh and type fields used below.
            var list = query.Select(a =>
                        new
                        { a.SanadID, a.SarJam, a.Mandeh, a.NoeSanad, a.OnvanNoeSanad })
                        .ToList();

            var firstLevelList = new List<ForooshgahReportFirstLevel>();

            
            // Every type in NoeFactorList gets a row, even with no matching documents; such a row
            // has zero totals.
            foreach (var noeFactor in NoeFactorList)
            {
                var firstLevelModel = BuildFirstLevelPerType(list.Where(s => s.NoeSanad == noeFactor).Select(a => a.SanadID).ToArray(), list.Where(s => s.NoeSanad == noeFactor).ToList());

                // Replaces the title taken from the data with a fixed label for the four listed
                // types. Any other type keeps the first document's OnvanNoeSanad, or null if no
                // document matched.
                switch (noeFactor)
                {
                    case NoeSanad.FactorForooshMoshtari:
                        firstLevelModel.OnvanNoeSanad = "فاکتور فروش";
                        break;
                    case NoeSanad.FactorKharidAzForooshandeh:
                        firstLevelModel.OnvanNoeSanad = "فاکتور خرید";
                        break;
                    case NoeSanad.FactorBargashtAzForosh:
                        firstLevelModel.OnvanNoeSanad = "فاکتور برگشت از فروش";
                        break;
                    case NoeSanad.FactorEvaztKharid:
                        firstLevelModel.OnvanNoeSanad = "فاکتور عودت خرید";
                        break;
                }

                firstLevelList.Add(firstLevelModel);
            }
            return firstLevelList;
        }

        /// <summary>
        /// Totals one document type. It finds the Daryaft/Pardakht records linked to the given
        /// factor IDs, loads them and sums them per column, then adds up the documents' own SarJam
        /// and Mandeh. asnadList is the anonymous projection from BuildFirstLevel, read through
        /// dynamic.
        /// </summary>
        public ForooshgahReportFirstLevel BuildFirstLevelPerType(int[] asnadIdList, dynamic asnadList)
        {
            var daryaft = new List<int>();
            // IDs are sent in batches of at most 2000 so each Contains list stays bounded.
            // Example: 4500 IDs give batches of 2000, 2000 and 500, at offsets 0, 2000 and 4000.
            for (int i = 0; i < asnadIdList.Length; i += 2000)
            {
                int tedadEBaghiMandeh = asnadIdList.Length - i;
                if (tedadEBaghiMandeh > 2000)
                {
                    tedadEBaghiMandeh = 2000;
                }
                int[] tempAsnadIdList = new int[tedadEBaghiMandeh];
                Array.Copy(asnadIdList, i, tempAsnadIdList, 0, tedadEBaghiMandeh);
                var daryaft1 = ForooshgahContext
                    .AsnadDaryaftPardakhtForFactor
                    .Where(s => s.FactorID != null && tempAsnadIdList.Contains((int)s.FactorID))
                    .Select(asnad => asnad.ID)
                    .ToList();
                daryaft.AddRange(daryaft1);
            }
            
            var daryaftAndPardakht = new List<SanadDaryaftPardakht>();
            // A second pass over the linked record IDs, batched the same way, loads the full
            // records through SanadDaryaftPardakhtBase. Sorting by Tarikh applies within each
            // batch only.
            for (int i = 0; i < daryaft.Count; i += 2000)
            {
                int tedadEBaghiMandeh = daryaft.Count - i;
                if (tedadEBaghiMandeh > 2000)
                {
                    tedadEBaghiMandeh = 2000;
                }
                int[] tempAsnadIdList = new int[tedadEBaghiMandeh];
                 daryaft.CopyTo(i, tempAsnadIdList, 0, tedadEBaghiMandeh);
                var daryaftAndPardakht1 = ForooshgahContext.SanadDaryaftPardakhtBase(tempAsnadIdList.ToList())
                    .OrderBy(sanad => sanad.Tarikh).ToList();
                daryaftAndPardakht.AddRange(daryaftAndPardakht1);
            }

            var firstLevelModel = new ForooshgahReportFirstLevel();
            // The title comes from the first document of this type; with no documents it stays
            // null.
            if (asnadList.Count > 0)
            {
                firstLevelModel.OnvanNoeSanad = asnadList[0].OnvanNoeSanad;
            }
            foreach (var item in daryaftAndPardakht)
            {

                // Records that are neither Daryaft nor Pardakht add nothing to the totals.
                if (item is Daryaft)
                {
                    firstLevelModel.JamDaryaftNaghdi += item.MablaghNaghd;
                    firstLevelModel.JamDaryaftKart += item.MablaghKart;
                    firstLevelModel.JamDaryaftChek += item.MablaghChek;
                    firstLevelModel.JamDaryaftElamiehVarizBardasht += item.MablaghVariz;
                    firstLevelModel.JamKolDaryaft +=
                        item.MablaghNaghd + item.MablaghKart + item.MablaghChek + item.MablaghVariz;
                }
                else if (item is Pardakht)
                {
                    firstLevelModel.JamPardakhtNaghdi += item.MablaghNaghd;
                    firstLevelModel.JamPardakhtKart += item.MablaghKart;
                    firstLevelModel.JamPardakhtChek += item.MablaghChek;
                    firstLevelModel.JamPardakhtElamiehVarizBardasht += item.MablaghVariz;
                    firstLevelModel.JamKolPardakht +=
                        item.MablaghNaghd + item.MablaghKart + item.MablaghChek + item.MablaghVariz;
                }
            }

            // JamFactor and MandehFactor come from the documents themselves, independent of the
            // Daryaft/Pardakht records.
            foreach (var item in asnadList)
            {
                firstLevelModel.JamFactor = firstLevelModel.JamFactor + (decimal)item.SarJam;
                firstLevelModel.MandehFactor = firstLevelModel.MandehFactor + (decimal)item.Mandeh;
            }
            // Net of all Daryaft over all Pardakht. Example: Daryaft of 1000 Naghd and 500 Kart
            // against Pardakht of 300 Naghd gives JamKolDaryaft 1500, JamKolPardakht 300 and
            // MandehDaryaftPardakht 1200.
            firstLevelModel.MandehDaryaftPardakht = firstLevelModel.JamKolDaryaft - firstLevelModel.JamKolPardakht;
            return firstLevelModel;
        }


        /// <summary>
        /// Both lifecycle overrides are empty; all setup happens in the constructor.
        /// </summary>
        public override void Disposing()
        {
        }

        public override void Loading()
        {
            
        }

        /// <summary>
        /// Report kinds 2 and 3 hand printing to their child view models and return. Kind 1 loads
        /// the ForooshgahKholaseh template and fills it with the last rows and header values. It
        /// then opens either the WPF preview or the PrintViewModel dialog, depending on the user's
        /// print settings. Any exception is logged and reported with an error message instead of
        /// being passed on.
        /// </summary>
        public void PrintAction(object obj)
        {
            try
            {
                string reportTempName = "";
                switch (ReportType)
                {
                    case 1:
                        reportTempName = "Forooshgah.Reports.ForooshgahKholaseh.mrt";
                        break;
                    case 2:
                        _forooshReportGridViewModel.PrintAction(null);
                        return;
                    case 3:
                        KardexTedadiRialiKalaViewModel.PrintOnKardexTedadiRialiKalaAction(null);
                        return;
                    default:
                        break;
                }
                byte[] bytes = PublicFunctions.GetReportTemp(reportTempName);
                var report = new Stimulsoft.Report.StiReport();
                report.Load(bytes);

                // Registers a SQL connection named Connection, built from
                // DatabaseHelper.ConnectionString, for use by the template.
                report.Dictionary.Databases.Add(new Stimulsoft.Report.Dictionary.StiSqlDatabase("Connection", DatabaseHelper.ConnectionString));

                switch (ReportType)
                {
                    case 1:
                        // With no earlier Kholaseh search there is nothing to print, so it returns
                        // without a message.
                        if (_firstLevel == null)
                            return;
                        // The rows are passed in as a DataTable built by reflection, with one
                        // column per ForooshgahReportFirstLevel property.
                        DataTable dt = ConvertListToDataTable(_firstLevel);
                        report.RegData(dt);
                        break;
                    default:
                        break;
                }

                report.Compile();
                // Header variables: today's date and the last search range as Persian date
                // strings, the RialToToman setting, and the four net totals from the last Kholaseh
                // run.
                report["TarikhShamsi"] = new PersianDate(DateTime.Now).ToDateString();
                report["AzTarikh"] = new PersianDate(searchFromDate).ToDateString();
                report["TaTarikh"] = new PersianDate(searchToDate).ToDateString();
                report["RialToman"] = App.RialToToman;
                report["JamNaghdi"] = _kholasehForooshgahReportFirstLevelSanad.JamNaghdi;
                report["JamKartkhan"] = _kholasehForooshgahReportFirstLevelSanad.JamKartkhan;
                report["JamChek"] = _kholasehForooshgahReportFirstLevelSanad.JamChek;
                report["JamElamiehVarizBardasht"] = _kholasehForooshgahReportFirstLevelSanad.JamElamiehVarizBardasht;
                PrintSettings printSettings;
                // The session settings are read inside a using block, so the SessionHandler is
                // disposed right after the read.
                using (var sessionHandler = new SessionHandler())
                {
                    printSettings = sessionHandler.Session.GetUserSettings<PrintSettings>();
                }
                // With preview enabled, the WPF viewer is shown and nothing else happens here.
                if (printSettings.PrintPriviewReportActive)
                {
                    report.ShowWithWpf(Application.Current.MainWindow);
                    return;
                }
                // Otherwise the report is rendered and the viewer's open button is hidden.
                // CompiledReport_Printing is hooked so that a print started from the viewer goes
                // through the same PrintViewModel dialog.
                report.Render();
                Stimulsoft.Report.StiOptions.Viewer.Windows.ShowOpenButton = false;
                report.CompiledReport.Printing += CompiledReport_Printing;

                // Stored in properties so CompiledReport_Printing can reuse the printer name and
                // copy count.
                ReportPrinter = printSettings.ReportPrinter;
                ReportCount = (short)printSettings.TedadPrintReport;

                var service = new WindowDialogService();
                var vm = new PrintViewModel(report, ReportPrinter, ReportCount);
                service.ShowDialog("چاپ", vm, resizeMode: ResizeMode.CanResizeWithGrip);
                Application.Current.MainWindow.Focus();
            }
            catch (Exception ex)
            {
                // The exception window is turned off only around Handle, so a single custom
                // message is shown, and it is turned back on afterwards.
                ExceptionHandler.ShowExceptionWindow = false;
                ExceptionHandler.Handle(ex);
                ExceptionHandler.ShowExceptionWindow = true;
                PersianRadWindow.Error("مشکلی در پرینت فیش بوجود آمده است ، اتصالات چاپگر را بررسی کنید");
                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_KardexTedadiKalaViewModel), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
            }
        }


        /// <summary>
        /// Net totals per column across every Kholaseh row; SearchAsync fills them and PrintAction
        /// prints them as report variables.
        /// </summary>
        public class KholasehForooshgahReportFirstLevel
        {
            public decimal JamNaghdi { get; set; }
            public decimal JamKartkhan { get; set; }
            public decimal JamChek { get; set; }
            public decimal JamElamiehVarizBardasht { get; set; }
        }
        /// <summary>
        /// One row per document type. It holds factor totals (JamFactor from SarJam, MandehFactor
        /// from Mandeh), Daryaft and Pardakht totals per column, and their net in
        /// MandehDaryaftPardakht.
        /// </summary>
        public class ForooshgahReportFirstLevel
        {
            public string OnvanNoeSanad { get; set; }
            public decimal JamFactor { get; set; }
            public decimal MandehFactor { get; set; }
            public decimal JamKolPardakht { get; set; }
            public decimal JamPardakhtNaghdi { get; set; }
            public decimal JamPardakhtKart { get; set; }
            public decimal JamPardakhtChek { get; set; }
            public decimal JamPardakhtElamiehVarizBardasht { get; set; }

            public decimal JamKolDaryaft { get; set; }
            public decimal JamDaryaftNaghdi { get; set; }
            public decimal JamDaryaftKart { get; set; }
            public decimal JamDaryaftChek { get; set; }
            public decimal JamDaryaftElamiehVarizBardasht { get; set; }

            public decimal MandehDaryaftPardakht { get; set; }
        }
        /// <summary>
        /// The columns come from the properties of the first item's type, so the list must hold at
        /// least one item. Columns added by name alone are string-typed, so each value is stored in
        /// its string form.
        /// </summary>
        static DataTable ConvertListToDataTable(List<ForooshgahReportFirstLevel> list)
        {
            // New table.
            DataTable dt = new DataTable("KholasehForooshgahDataSource");

            PropertyInfo[] pi = list[0].GetType().GetProperties();

            // Add Columns
            for (int i = 0; i < pi.Length; i++)
            {
                dt.Columns.Add(pi[i].Name);
            }

            // Add a row for every item in the List
            foreach (var item in list)
            {
                DataRow dr = dt.NewRow();

                for (int j = 0; j < pi.Length; j++)
                {
                    // Reads each property by name from the item's runtime type.
                    dr[pi[j].Name] = item.GetType().GetProperty(pi[j].Name).GetValue(item);
                }
                dt.Rows.Add(dr);
            }

            return dt;
        }
        /// <summary>
        /// Copy count and printer name from the user's print settings, set by PrintAction.
        /// </summary>
        short ReportCount { get; set; }
        string ReportPrinter { get; set; }

        /// <summary>
        /// Handles printing started from the Stimulsoft viewer. It sets Copies to 0, clears
        /// PrinterName and sets PrintDialogResult to Abort on the report. It then shows the
        /// PrintViewModel dialog with the stored printer and count, and closes the first open
        /// window whose type name is the Stimulsoft WPF viewer's.
        /// </summary>
        void CompiledReport_Printing(object sender, EventArgs e)
        {
            var report = sender as Stimulsoft.Report.StiReport;
            report.PrinterSettings.Copies = 0;
            report.PrinterSettings.PrinterName = "";
            report.PrinterSettings.PrintDialogResult = System.Windows.Forms.DialogResult.Abort;
            var service = new WindowDialogService();
            var vm = new PrintViewModel(report, ReportPrinter, ReportCount);
            service.ShowDialog("چاپ", vm, resizeMode: ResizeMode.CanResizeWithGrip);
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType().ToString() == "Stimulsoft.Report.Viewer.StiWpfViewerWindow")
                {
                    window.Close();
                    break;
                }
            }
        }
    }
}
