/*
 * Holds the filter choices of a report screen and pushes them into a ForooshReportGridViewModel
 * that it creates and owns. Nearly every filter property setter stores its value and then calls
 * ApplyFilterOnFactors. That call bundles the current sanad types, state flags, time mode, dates,
 * anbar, sandooghdar and shobeh into one call on the grid view model. Filtering is suppressed
 * until the constructor sets _formLoaded, so the defaults chosen during construction do not
 * trigger queries. The view drives it through SearchCommand, Loading and Disposing, and Disposing
 * is forwarded to the grid view model.
 */
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;
using Newtonsoft.Json;

namespace Forooshgah.ViewModel.Report
{
    public class ForooshReportViewModel : ViewModel
    {
        private List<Karmand> _sandooghdarList;
        public List<Karmand> SandooghdarList
        {
            get { return _sandooghdarList; }
            set { Set(ref _sandooghdarList, value, "SandooghdarList"); }
        }

        /// <summary>
        /// Static handle to the most recently constructed instance, assigned first thing in the
        /// constructor; a later construction overwrites it.
        /// </summary>
        public static ForooshReportViewModel inc;

        private Karmand _selectedSandooghdar;

        public Karmand SelectedSandooghdar
        {
            get { return _selectedSandooghdar; }
            set
            {
                Set(ref _selectedSandooghdar, value, "SelectedSandooghdar");
                // Like the other filter setters, this re-runs the filter with an empty search
                // text, so text passed through SearchCommand is not kept when another filter
                // changes.
                ApplyFilterOnFactors("");
            }
        }

        private VahedSenfi selectedShobeh;

        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set
            {
                Set(ref selectedShobeh , value, "SelectedShobeh");
                ApplyFilterOnFactors("");
            }
        }

        /// <summary>
        /// Stays false while the constructor assigns defaults through property setters, which makes
        /// ApplyFilterOnFactors return early; being readonly, it cannot change again once set to
        /// true.
        /// </summary>
        private readonly bool _formLoaded;
        private ForooshReportGridViewModel _forooshReportGridViewModel;
        public ForooshReportGridViewModel ForooshReportGridViewModel
        {
            get { return _forooshReportGridViewModel; }
            set { Set(ref _forooshReportGridViewModel, value, "ForooshReportGridViewModel"); }
        }

        private bool _tarikhEbtalVisibility;

        private string _sodoorBargashtiTitle;


        private List<RadifSanadKala> _selectedFactorRadifha;


        private List<NoeSanad> _noeFactorList;



        private bool _talighShodehHa;
        private bool _talighNashodehHa;
        private bool _ebtalShodehHa;
        private bool _ebtalNaShodehHa;
        private bool _tasviehShodehHa;
        private bool _tasviehNaShodehHa;

        private ForooshReportGridViewModel.SearchTimeTypeEnum _searchTimeType;

        private Anbar _selectedAnbar;

        private string _searchText;

        private DateTime _fromDate;

        private DateTime _toDate;
        private DateTime _asliFromDate;
        private DateTime _asliToDate;

        private bool _ebtalEnable;


        private bool _changeStateVisibility;

        private bool _peresentButtonVisibility;

        /// <summary>
        /// Setters are only used here before _formLoaded is set, so their filter calls return
        /// early. The grid view model is created after _formLoaded becomes true, and any filtering
        /// setter called between those two lines would dereference a null
        /// _forooshReportGridViewModel.
        /// </summary>
        public ForooshReportViewModel()
        {
            inc = this;
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;
            _asliFromDate = DateTime.Now;
            _asliToDate = DateTime.Now;
            // Default sanad types; the first entry, Foroosh, also decides the button and help
            // setup through CustomizeShowButtons below.
            _noeFactorList = new List<NoeSanad> { NoeSanad.Foroosh, NoeSanad.BargashtAzForoosh, NoeSanad.Kharid, NoeSanad.MarjooeiKharid };
            var factorStates = new List<ForooshReportGridViewModel.FactorState>
            {
                ForooshReportGridViewModel.FactorState.TasviehShodeh,
                ForooshReportGridViewModel.FactorState.EbtalNaShodeh,
                ForooshReportGridViewModel.FactorState.TasviehNaShodeh,
                ForooshReportGridViewModel.FactorState.EbtalShodeh
            };
            // Default time mode; its setter calls ApplyFilterOnFactors, which returns at once
            // because _formLoaded is still false.
            SearchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.Today;
            SandooghdarList = ForooshgahContext.SandooghdarHaBeJozSandooghMarkazi.ToList();
            SearchCommand = new FrooshgahRelayCommand<string>(Search);
            if (NoeFactorList.Count > 0)
            {
                CustomizeShowButtons(NoeFactorList[0]);
            }
            if (factorStates != null)
            {
                // Each listed state sets its matching flag. With the four states above,
                // TasviehShodehHa, TasviehNaShodehHa, EbtalShodehHa and EbtalNaShodehHa start
                // true, while both Taligh flags stay false. Setting EbtalShodehHa also turns on
                // TarikhEbtalVisibility.
                foreach (var sandooghdarFactorState in factorStates)
                {
                    switch (sandooghdarFactorState)
                    {
                        case ForooshReportGridViewModel.FactorState.TalighShodeh:
                            TalighShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.TalighNashodeh:
                            TalighNashodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.EbtalShodeh:
                            EbtalShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.EbtalNaShodeh:
                            EbtalNaShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.TasviehShodeh:
                            TasviehShodehHa = true;
                            break;
                        case ForooshReportGridViewModel.FactorState.TasviehNaShodeh:
                            TasviehNaShodehHa = true;
                            break;
                    }
                }
            }
            else
            {
                TasviehShodehHa = true;
                TasviehNaShodehHa = true;
            }
            // Assigned to the field rather than the property, so no filter call is attempted.
            _selectedAnbar = PublicFunctions.GetDefaultAnbar();
            _formLoaded = true;
            _forooshReportGridViewModel = new ForooshReportGridViewModel();
        }

        public bool TarikhEbtalVisibility
        {
            get { return _tarikhEbtalVisibility; }
            set { Set(ref _tarikhEbtalVisibility, value, "TarikhEbtalVisibility"); }
        }

        /// <summary>
        /// Recomputed on every read from the current permission and configuration; both must hold
        /// for the value to be true.
        /// </summary>
        public bool ImportFactorKharidExcelVisibility
        {
            get
            {
                return PermissionHandler.HasPermission(Permissions.NewFactorKharid) &&
                       ConfigHelper.GetImportFactorFromExcel();
            }
        }

        /// <summary>
        /// Sets button visibility and the global HelpIndexing.Index for the given sanad type. Every
        /// named type shows the present button, and all but Sefareshat hide the change-state
        /// control. Any other value, such as Hame, shows the change-state control, hides the
        /// present button and leaves the help index unchanged.
        /// </summary>
        private void CustomizeShowButtons(NoeSanad sanadType)
        {
            switch (sanadType)
            {
                case NoeSanad.Foroosh:
                    ChangeStateVisibility = false;
                    PeresentButtonVisibility = true;
                    HelpIndexing.Index = HelpIndedx.ListFactorForoosh;
                    break;
                case NoeSanad.BargashtAzForoosh:
                    ChangeStateVisibility = false;
                    PeresentButtonVisibility = true;
                    HelpIndexing.Index = HelpIndedx.ListFactorBargashtAzForoosh;
                    break;
                case NoeSanad.Sefareshat:
                    ChangeStateVisibility = true;
                    PeresentButtonVisibility = true;
                    HelpIndexing.Index = HelpIndedx.ListSefareshha;
                    break;
                case NoeSanad.Kharid:
                    ChangeStateVisibility = false;
                    PeresentButtonVisibility = true;
                    HelpIndexing.Index = HelpIndedx.ListFactorKharid;
                    break;
                case NoeSanad.MarjooeiKharid:
                    ChangeStateVisibility = false;
                    PeresentButtonVisibility = true;
                    HelpIndexing.Index = HelpIndedx.listFactorMarjooieKharid;
                    break;
                default:
                    ChangeStateVisibility = true;
                    PeresentButtonVisibility = false;
                    break;
            }
        }

        public string SodoorBargashtiTitle
        {
            get { return _sodoorBargashtiTitle; }
            set { Set(ref _sodoorBargashtiTitle, value, "SodoorBargashtiTitle"); }
        }

        public List<RadifSanadKala> SelectedFactorRadifha
        {
            get { return _selectedFactorRadifha; }
            set { Set(ref _selectedFactorRadifha, value, "SelectedFactorRadifha"); }
        }

        public List<NoeSanad> NoeFactorList
        {
            get { return _noeFactorList; }
            set
            {
                // A list containing Hame is treated as a toggle request rather than a replacement.
                // The first non-Hame entry in value is added to the current list if absent or
                // removed if present, and the loop stops there. For example, current [Foroosh,
                // Kharid] with value [Hame, Kharid] leaves [Foroosh]. A null value throws at
                // Contains.
                if (value.Contains(NoeSanad.Hame))
                {
                    foreach (var noeSanad in value)
                    {
                        if (noeSanad != NoeSanad.Hame)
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
                    _noeFactorList = value;
                }
                
                // Raised by hand rather than through Set, since the toggle path changes the same
                // list instance instead of assigning a new one.
                RaisePropertyChanged("NoeFactorList");
                ApplyFilterOnFactors("");
            }
        }


        public bool TalighShodehHa
        {
            get { return _talighShodehHa; }
            set
            {
                Set(ref _talighShodehHa, value, "TalighShodehHa");
                ApplyFilterOnFactors("");
            }
        }

        public bool TalighNashodehHa
        {
            get { return _talighNashodehHa; }
            set
            {
                Set(ref _talighNashodehHa, value, "TalighNashodehHa");
                ApplyFilterOnFactors("");
            }
        }

        public bool EbtalShodehHa
        {
            get { return _ebtalShodehHa; }
            set
            {
                Set(ref _ebtalShodehHa, value, "EbtalShodehHa");
                // TarikhEbtalVisibility follows this flag each time the flag is set.
                TarikhEbtalVisibility = value;
                ApplyFilterOnFactors("");
            }
        }

        public bool EbtalNaShodehHa
        {
            get { return _ebtalNaShodehHa; }
            set
            {
                Set(ref _ebtalNaShodehHa, value, "EbtalNaShodehHa");
                ApplyFilterOnFactors("");
            }
        }

        public bool TasviehShodehHa
        {
            get { return _tasviehShodehHa; }
            set { Set(ref _tasviehShodehHa, value, "TasviehShodehHa");
                ApplyFilterOnFactors("");
            }
        }

        public bool TasviehNaShodehHa
        {
            get { return _tasviehNaShodehHa; }
            set { Set(ref _tasviehNaShodehHa, value, "TasviehNaShodehHa");
                ApplyFilterOnFactors("");
            }
        }

        public ForooshReportGridViewModel.SearchTimeTypeEnum SearchTimeType
        {
            get { return _searchTimeType; }
            set
            {
                Set(ref _searchTimeType, value, "SearchTimeType");
                ApplyFilterOnFactors("");
            }
        }

        /// <summary>
        /// Search forwards the command parameter as the search text, and this is the only path that
        /// filters by text.
        /// </summary>
        public FrooshgahRelayCommand<string> SearchCommand { get; set; }

        private void Search(string text)
        {
            ApplyFilterOnFactors(text);
        }

        public bool IsChandAnbareh
        {
            get { return ConfigHelper.GetChandAnbareh(); }
        }

        /// <summary>
        /// Fetched anew from PublicFunctions on every read, not cached.
        /// </summary>
        public List<Anbar> AnbarList
        {
            get { return PublicFunctions.GetAllowedAnbars(); }
        }

        public Anbar SelectedAnbar
        {
            get { return _selectedAnbar; }
            set
            {
                Set(ref _selectedAnbar, value, "SelectedAnbar");
                ApplyFilterOnFactors("");
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            // Setting SearchText alone does not refilter.
            set { Set(ref _searchText, value, "SearchText"); }
        }

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                Set(ref _fromDate, value, "FromDate");
                // Editing either date switches the mode to Between. The SearchTimeType setter
                // filters once and the line after filters again, so one date change causes two
                // filter passes.
                SearchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.Between;
                ApplyFilterOnFactors("");
            }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                Set(ref _toDate, value, "ToDate");
                SearchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.Between;
                ApplyFilterOnFactors("");
            }
        }

        public DateTime AsliFromDate
        {
            get { return _asliFromDate; }
            set
            {
                Set(ref _asliFromDate, value, "AsliFromDate");
                // Editing either Asli date switches the time mode to AsliBetween, with the same
                // double filter pass as FromDate.
                SearchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.AsliBetween;
                ApplyFilterOnFactors("");
            }
        }

        public DateTime AsliToDate
        {
            get { return _asliToDate; }
            set
            {
                Set(ref _asliToDate, value, "AsliToDate");
                SearchTimeType = ForooshReportGridViewModel.SearchTimeTypeEnum.AsliBetween;
                ApplyFilterOnFactors("");
            }
        }
        /// <summary>
        /// Read from the logged-in sandooghdar on each access.
        /// </summary>
        public bool IsSarparst
        {
            get { return ForooshgahContext.LoggedInSandooghdar.IsSarparast; }
        }

        /// <summary>
        /// Forwards all current filter values to the grid view model in one call, and does nothing
        /// until construction has finished.
        /// </summary>
        private void ApplyFilterOnFactors(string searchText ="")
        {
            if (!_formLoaded)
                return;
            // The shobeh is picked in order: App.ShobehJari when it is not -1, else the ID of
            // SelectedShobeh, else -1.
            _forooshReportGridViewModel.ApplyFilterOnFactors(searchText, FirstDayOfWeek, SelectedAnbar, NoeFactorList,
                TasviehShodehHa, TasviehNaShodehHa, TalighShodehHa, EbtalShodehHa, SearchTimeType, FromDate, ToDate, SelectedSandooghdar, false , App.ShobehJari  != -1 ? App.ShobehJari : SelectedShobeh != null ? SelectedShobeh.ID : -1);
        }

        /// <summary>
        /// Gives the date of the most recent Saturday at midnight, with today counting if it is
        /// Saturday. DayOfWeek runs from Sunday=0 to Saturday=6, so Saturday maps to 0 days back
        /// and every other day to its value plus one. For example, Wednesday (3) goes back 4 days
        /// to Saturday.
        /// </summary>
        private DateTime FirstDayOfWeek
        {
            get
            {
                var day = DateTime.Now.DayOfWeek;
                var days = day == DayOfWeek.Saturday ? 0 : day + 1;
                return DateTime.Now.Date.AddDays(-1 * (int)days);
            }
        }

        public bool EbtalEnable
        {
            get { return _ebtalEnable; }
            set { Set(ref _ebtalEnable, value, "EbtalEnable"); }
        }


        public bool ChangeStateVisibility
        {
            get { return _changeStateVisibility; }
            set { Set(ref _changeStateVisibility, value, "ChangeStateVisibility"); }
        }

        public bool PeresentButtonVisibility
        {
            get { return _peresentButtonVisibility; }
            set { Set(ref _peresentButtonVisibility, value, "PeresentButtonVisibility"); }
        }

        public FrooshgahRelayCommand NavigateCommand { get; set; }
        
        /// <summary>
        /// Access to this view model is gated by the ForooshReport permission.
        /// </summary>
        public override bool HasPermission
        {
            get { return PermissionHandler.HasPermission(Permissions.ForooshReport); }
        }

        /// <summary>
        /// Only the owned grid view model is disposed here.
        /// </summary>
        public override void Disposing()
        {
            _forooshReportGridViewModel.Disposing();
        }

        /// <summary>
        /// Re-runs the filter with the current settings and an empty search text each time the
        /// screen loads.
        /// </summary>
        public override void Loading()
        {
            ApplyFilterOnFactors("");
        }

    }
}
