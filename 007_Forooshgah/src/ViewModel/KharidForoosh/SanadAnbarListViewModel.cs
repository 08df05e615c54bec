/*
 * Backs a list screen of warehouse documents (AsnadAnbar) that the user filters and acts on. The
 * constructor builds the checkable list of document types the user holds permission for. Each
 * filter setter (source and target warehouse, the state flags, time type, dates, branch and the
 * type list) calls ApplyFilterOnFactors, which rebuilds SanadList from a fresh disposable
 * queryable and totals SarJam into MajmooSarjam. Loading runs that filter, either directly or
 * through SelectedShobeh. Row selection loads the document's RadifSanadKala rows, and the commands
 * edit, create, delete or run Ebtal on a document; Closing and Disposing release the queryable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Arvin.Model;
using Commons.Reactive;
using Commons.Reflection;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using GalaSoft.MvvmLight.Messaging;
using Mercury.Framework;
using Telerik.Windows.Controls;
using Enum = System.Enum;

namespace Forooshgah.ViewModel.KharidForoosh
{
    public class SanadAnbarListViewModel: ViewModel
    {
        /// <summary>
        /// State choices a caller can pass to the constructor; each value switches on the matching
        /// filter flag property.
        /// </summary>
        public enum SanadState
        {
            TalighShodeh,
            TalighNashodeh,
            EbtalShodeh,
            EbtalNaShodeh,
            TasviehShodeh,
            TasviehNaShodeh,
            FactorShodeh,
            FactorNashodeh
        }



        /// <summary>
        /// The filter does not use this enum; SearchTimeType and ApplyFilterOnFactors use
        /// FactorListViewModel.SearchTimeTypeEnum.
        /// </summary>
        public enum SearchTimeTypeEnum
        {
            Today,
            ThisWeek,
            ThisMonth,
            ThisSalMali,
            Between
        }

        #region ProgramerCodes

        /// <summary>
        /// Gate for ApplyFilterOnFactors: it stays false until the constructor has added an active
        /// document type, so setters that run during construction do not query early.
        /// </summary>
        private readonly bool _formLoaded = false;
        /// <summary>
        /// Query source owned by this view model; each refresh disposes the previous one before
        /// replacing it.
        /// </summary>
        DisposableQueryable<AsnadAnbar> _disposableAsnadAnbar;
        /// <summary>
        /// Sum of SarJam over the rows currently in SanadList.
        /// </summary>
        private decimal _majmooSarjam;
        private bool tabdilBeFactorVisibility;

        public override bool HasPermission { get; } = true;
        #endregion

        private Visibility toAnbarVisible = Visibility.Collapsed;

        /// <summary>
        /// Shown when the "HavalehEnteghal" type is checked; AllAnbarVisible is always set to the
        /// opposite value.
        /// </summary>
        public Visibility ToAnbarVisible
        {
            get => toAnbarVisible;
            set
            {
                // Equal values return early, so no change notice is raised for them.
                if (toAnbarVisible == value)
                    return;
                Set(ref toAnbarVisible, value);
            }
        }

        private Visibility allAnbarVisible = Visibility.Collapsed;

        public Visibility AllAnbarVisible
        {
            get => allAnbarVisible;
            set
            {
                if (allAnbarVisible == value)
                    return;
                Set(ref allAnbarVisible, value);
            }
        }

        #region ModelCodes

        /// <summary>
        /// selectedNoeSanadAnbarList must hold at least one item, because element 0 is read without
        /// a check. sanadStates is optional; each entry sets one state flag.
        /// </summary>
        public SanadAnbarListViewModel(List<NoeSanadAnbar> selectedNoeSanadAnbarList,List<SanadState> sanadStates = null)
        {
            // Sets the help topic for the screen; ConfigHelp can choose a more specific one later.
            HelpIndexing.Index = HelpIndedx.ModiriateAnbar;
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;
            // A placeholder Anbar with ID -1 stands for "any warehouse", and ApplyFilterOnFactors
            // skips the warehouse test when it sees that ID.
            _selectedAnbarMabda = new Anbar { ID = -1 };
            _selectedAnbarMaghsad = new Anbar { ID = -1 };
            _noeSanadAnbarList = new EList<NoeSanadAnbar>();

            // The conversion-to-factor option is turned on only when the first selected type has
            // this exact title.
            if (selectedNoeSanadAnbarList[0].Onvan == "خرید امانی")
            {
                TabdilBeFactorVisibility = true;
            }
            else
            {
                tabdilBeFactorVisibility = false;
            }

            // Each document type whose ID is mapped to a list permission the user lacks is marked
            // inactive and left out of the list. Every other type gets a change handler, is marked
            // active, is pre-checked when it appears in the caller's selection, and is added to
            // the list.
            foreach (var anbar in ForooshgahContext.NoeSanadAnbar.ToList())
            {
                if (anbar.ID == 1 && !PermissionHandler.HasPermission(Permissions.MasrafDakheliAnbarList))
                {
                    anbar.IsActive = false;
                }

                else if (anbar.ID == 2 && !PermissionHandler.HasPermission(Permissions.ZayeatAnbarList))
                {
                    anbar.IsActive = false;
                }
                else if (anbar.ID == 5 && !PermissionHandler.HasPermission(Permissions.EftetahiehAnbarList))
                {
                    anbar.IsActive = false;
                }
                else if (anbar.ID == 3 && !PermissionHandler.HasPermission(Permissions.SarakAnbarList))
                {
                    anbar.IsActive = false;
                }
                else if (anbar.ID == 4 && !PermissionHandler.HasPermission(Permissions.KasriAnbarList))
                {
                    anbar.IsActive = false;
                }
                else if (anbar.ID == 8 && !PermissionHandler.HasPermission(Permissions.DaryaftAmaniList))
                {
                    anbar.IsActive = false;
                }
                
                else
                {
                    // The handler runs whenever a type's check state (UIItem) changes. For the
                    // transfer type it swaps which warehouse selector is shown, and for every type
                    // it re-runs the filter.
                    anbar.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "UIItem")
                        {
                            if (s is NoeSanadAnbar sanad)
                            {
                                if (sanad.Code.Equals("HavalehEnteghal"))
                                {
                                    if (sanad.UIItem is bool uiItem)
                                    {
                                        if (uiItem)
                                        {
                                            ToAnbarVisible = Visibility.Visible;
                                            AllAnbarVisible = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            ToAnbarVisible = Visibility.Collapsed;
                                            AllAnbarVisible = Visibility.Visible;
                                        }
                                    }
                                }
                                
                            }

                            ApplyFilterOnFactors("");
                        }
                    };
                    // The handler is attached before UIItem is set, so if UIItem raises a change
                    // notice the initial check goes through the handler too.
                    anbar.IsActive = true;
                    // UIItem holds the check state as a bool. ApplyFilterOnFactors casts it
                    // straight to bool, so it must never hold another type.
                    anbar.UIItem = selectedNoeSanadAnbarList.Exists(selected => selected.ID == anbar.ID);
                    _noeSanadAnbarList.Add(anbar);
                    var sodoorAvvalDorehAvailable = ForooshgahContext.SodoorAvvalDorehAvailable;
                    // The list is rebuilt after each add. A Systemi value of null counts as
                    // non-system. ID 5 is kept only while SodoorAvvalDorehAvailable is true.
                    NotSystemiNoeSanadAnbarList = _noeSanadAnbarList.Where(noesanad => noesanad.Systemi != true && (noesanad.ID != 5 || sodoorAvvalDorehAvailable)).ToList();
                    
                    // Assigns the field directly, so the default "Today" does not trigger a
                    // refresh.
                    _searchTimeType = FactorListViewModel.SearchTimeTypeEnum.Today;

                    SanadSelectionChangedCommand = new FrooshgahRelayCommand(SanadSelectionChangedSanadAnbarAction);
                    EditCommand = new FrooshgahRelayCommand(EditSanadAnbarAction);
                    EbtalCommand = new FrooshgahRelayCommand(EbtalSanadAnbarAction);
                    DeleteCommand = new FrooshgahRelayCommand(DeleteSanadAnbarAction);
                    SanadMouseDoubleClickCommand = new FrooshgahRelayCommand(SanadMouseDoubleClickSanadAnbarAction);
                    SearchCommand = new FrooshgahRelayCommand<string>(SearchSanadAnbarAction);
                    NoeSanadCheckedCommand = new FrooshgahRelayCommand(NoeSanadCheckedSanadAnbarAction);
                    TabdilBeFactorCommand = new FrooshgahRelayCommand(TabdilBeFactorAction);
                    // The flag properties run ApplyFilterOnFactors, which returns at once until
                    // _formLoaded is true.
                    if (sanadStates != null)
                    {
                        foreach (var sanadState in sanadStates)
                        {
                            switch (sanadState)
                            {
                                case SanadState.TalighShodeh:
                                    TalighShodehHa = true;
                                    break;
                                case SanadState.TalighNashodeh:
                                    TalighNashodehHa = true;

                                    break;
                                case SanadState.EbtalShodeh:
                                    EbtalShodehHa = true;

                                    break;
                                case SanadState.EbtalNaShodeh:
                                    EbtalNaShodehHa = true;
                                    break;
                                case SanadState.TasviehShodeh:
                                    // TasviehShodeh maps to SabtShodehHa, which is the flag the
                                    // filter pairs with EntityState.Tasvieh.
                                    SabtShodehHa = true;
                                    break;
                                case SanadState.TasviehNaShodeh:
                                    TasviehNaShodehHa = true;
                                    break;
                                case SanadState.FactorShodeh:
                                    FactorShodehHa = true;
                                    break;
                                case SanadState.FactorNashodeh:
                                    FactorNashodehHa = true;
                                    break;
                            }
                        }
                    }

                    // Allowed inside the loop because readonly fields may be assigned anywhere in
                    // a constructor.
                    _formLoaded = true;
                }
            }

            // Branch choices are prepared only when no current branch is fixed (ShobehJari == -1),
            // which is also when ShobehVisibility can be true.
            if (App.ShobehJari == -1)
            {
                
                var p = ForooshgahContext.LoggedInSandooghdar;
                // The cashier whose ID is 4 gets every branch. Other users get the branches listed
                // in their ShobehSetting.
                if (p.ID == 4)
                {
                    AllowedShoab = new ObservableCollection<VahedSenfi>(ForooshgahContext.VahedSenfi.ToList());
                }
                else
                {
                    using (SessionHandler session = new SessionHandler())
                    {
                        var userSetting = session.Session.GetUserSettings<ShobehSetting>(p.User);
                        if (userSetting.AllowedShoab != null && userSetting.AllowedShoab != "")
                        {
                            // AllowedShoab is a comma-separated ID list. For "3,7", branches 3 and
                            // 7 are looked up. int.Parse throws on a non-numeric entry. An ID with
                            // no matching branch adds null. ShoabList re-reads the context on each
                            // access, so every ID runs a fresh query.
                            foreach (var id in userSetting.AllowedShoab.Split(',').Select(int.Parse).ToList())
                            {
                                AllowedShoab.Add(ShoabList.Where(x => x.ID == id).SingleOrDefault());
                            }
                        }
                        
                    }
                }
            }
        }

        #region Help

        /// <summary>
        /// Matches case-insensitively through ToLower. A type with no case leaves the help index
        /// unchanged, and a null type throws.
        /// </summary>
        private void ConfigHelp(string type)
        {
            switch (type.ToLower())
            {
                case "eftetahiyehanbar":
                {
                    HelpIndexing.Index = HelpIndedx.ModiriateAnbar;
                    break;
                }
                case "masraf":
                {
                    HelpIndexing.Index = HelpIndedx.ModiriateAnbar;
                    break;
                }
                case "amani":
                {
                    HelpIndexing.Index = HelpIndedx.ModiriateAnbar;
                    break;
                }
                case "zayeat":
                {
                    HelpIndexing.Index = HelpIndedx.ModiriateAnbar;
                    break;
                }
                case "sarakanbargardani":
                {
                    HelpIndexing.Index = HelpIndedx.SarakAnbarDari;
                    break;
                }
                case "kasrianbargardani":
                {
                    HelpIndexing.Index = HelpIndedx.KasriAnbarGardani;
                    break;
                }
            }
        }

        #endregion

        #region Command
        public FrooshgahRelayCommand TabdilBeFactorCommand { get; set; }

        private void TabdilBeFactorAction(object obj)
        {
        }
        public decimal MajmooSarjam
        {
            get
            {
                return _majmooSarjam;
            }
            set
            {
                Set(ref _majmooSarjam, value);
            }
        }

        public bool TabdilBeFactorVisibility
        {
            get
            {
                return tabdilBeFactorVisibility;
            }
            set
            {
                Set(ref tabdilBeFactorVisibility, value);
            }
        }

        /// <summary>
        /// Keeps the tab id so that, after a navigation message is sent, App.CurrentTabId can be
        /// pointed back at this list.
        /// </summary>
        public override int CurrentTabId(int id)
        {
            PageId = id;
            return base.CurrentTabId(id);
        }

        public FrooshgahRelayCommand EditCommand { get; set; }

        /// <summary>
        /// Opens the selected document by its SanadID in a new window titled with its type name,
        /// and reports an error when no row is selected.
        /// </summary>
        private void EditSanadAnbarAction(object obj = null)
        {
            if (SelectedSanadRadif != null)
            {
                Messenger.Default.Send(new NavigationMessage
                {
                    ViewModel = new SanadAnbarViewModel(SelectedSanadRadif.SanadID),
                    WindowMessageType = WindowMessageType.New,
                    WindowTitle = _selectedSanadRadif.OnvanNoeSanad,
                });
                App.CurrentTabId = PageId;
            }
            else 
            {
                PersianRadWindow.NoRowSelectedError();
            }
        }
        

        #endregion

        public FrooshgahRelayCommand DeleteCommand { get; set; }

        private void DeleteSanadAnbarAction(object obj)
        {
            if (SelectedSanadRadif != null)
            {
                // The delete runs inside the dialog callback. A closed dialog (no result) or a
                // "no" answer does nothing.
                PersianRadWindow.DeleteConfirm((sender, args) =>
                {
                    if (args.DialogResult.HasValue)
                    {
                        if (args.DialogResult.Value)
                        {
                            // The delete uses a session of its own and flushes it before disposal,
                            // so the refresh that follows reads the stored state.
                            using (SessionHandler handler = new SessionHandler())
                            {
                                handler.Session.Delete(SelectedSanadRadif);

                                handler.Session.Flush();
                            }

                            ApplyFilterOnFactors("");
                        }
                    }
                });
            }
            else
            {
                PersianRadWindow.NoRowSelectedError();
            }
        }

        public FrooshgahRelayCommand SanadSelectionChangedCommand { get; set; }

        /// <summary>
        /// Keeps an existing selection. When there is none, it selects the first row. An empty list
        /// returns early, leaving SelectedFactorRadifha as the SanadList setter left it (null).
        /// </summary>
        private void SanadSelectionChangedSanadAnbarAction(object obj = null)
        {
            if (SelectedSanadRadif == null)
            {
                if (SanadList.Any())
                { 
                    SelectedSanadRadif = SanadList.First();
                }
                else
                {
                    return;
                }
            }

            // Loads only the RadifSanadKala rows of the selected document into the detail grid.
            SelectedFactorRadifha = SelectedSanadRadif.GetRadifha<RadifSanadKala>().ToEList();
        }
        
        public FrooshgahRelayCommand SanadMouseDoubleClickCommand { get; set; }

        /// <summary>
        /// A double-click behaves exactly like Edit.
        /// </summary>
        private void SanadMouseDoubleClickSanadAnbarAction(object obj)
        {
            EditSanadAnbarAction();
        }

        #region Property

        private int PageId;

        private EList<RadifSanadKala> _selectedFactorRadifha;

        public EList<RadifSanadKala> SelectedFactorRadifha
        {
            get { return _selectedFactorRadifha; }
            set
            {
                Set(ref _selectedFactorRadifha, value);
            }
        }

        private readonly EList<NoeSanadAnbar> _noeSanadAnbarList;

        /// <summary>
        /// Assigning toggles rather than replaces. With a current list {A, B}, assigning {B, C}
        /// removes B and adds C, giving {A, C}. The filter then re-runs.
        /// </summary>
        public EList<NoeSanadAnbar> NoeSanadAnbarList
        {
            get { return _noeSanadAnbarList; }
            set
            {
                foreach (var item in value)
                {
                    if (_noeSanadAnbarList.Contains(item))
                    {
                        _noeSanadAnbarList.Remove(item);
                    }
                    else
                    {
                        _noeSanadAnbarList.Add(item);
                    }
                }
                RaisePropertyChanged("NoeSanadAnbarList");
                ApplyFilterOnFactors("");
                
            }
        }

        public List<NoeSanadAnbar> NotSystemiNoeSanadAnbarList { get; set; }

        /// <summary>
        /// Write-only hook for a "new document" picker. Choosing a type opens an empty document (ID
        /// 0) of that type, and null is ignored.
        /// </summary>
        public NoeSanadAnbar NewFactorSelectedItem
        {
            set
            {
                if (value == null) return;
                Messenger.Default.Send(new NavigationMessage
                {
                    ViewModel = new SanadAnbarViewModel(0, value),
                    WindowMessageType = WindowMessageType.New,
                    WindowTitle = value.Onvan,
                });
                App.CurrentTabId = PageId;
            }
        }


        public bool IsChandAnbareh
        {
            get
            {
                return ConfigHelper.GetChandAnbareh();
            }
        }

        /// <summary>
        /// Calls GetAllowedAnbars on every read.
        /// </summary>
        public List<Anbar> AnbarList
        {
            get
            {
                return PublicFunctions.GetAllowedAnbars();
            }
        }

        private Anbar _selectedAnbarMabda;

        /// <summary>
        /// Each warehouse or flag setter stores the value and re-runs the filter right away.
        /// </summary>
        public Anbar SelectedAnbarMabda
        {
            get 
            {
                return _selectedAnbarMabda;

            }
            set
            {
                Set(ref _selectedAnbarMabda, value);
                ApplyFilterOnFactors("");

            }
        }

        private Anbar _selectedAnbarMaghsad;

        public Anbar SelectedAnbarMaghsad
        {
            get 
            {
                return _selectedAnbarMaghsad;

            }
            set
            {
                Set(ref _selectedAnbarMaghsad, value);
                ApplyFilterOnFactors("");

            }
        }


        private bool _talighShodehHa;

        public bool TalighShodehHa
        {
            get
            {
                return _talighShodehHa;
            }
            set
            {
                Set(ref _talighShodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        private bool _talighNashodehHa;

        public bool TalighNashodehHa
        {
            get
            {
                return _talighNashodehHa;
            }
            set
            {
                Set(ref _talighNashodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        private bool _ebtalShodehHa;

        public bool EbtalShodehHa
        {
            get
            {
                return _ebtalShodehHa;
            }
            set
            {
                Set(ref _ebtalShodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        private bool _ebtalNaShodehHa;

        public bool EbtalNaShodehHa
        {
            get
            {
                return _ebtalNaShodehHa;
            }
            set
            {
                Set(ref _ebtalNaShodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        private bool _sabtShodehHa;

        public bool SabtShodehHa
        {
            get
            {
                return _sabtShodehHa;
            }
            set
            {
                Set(ref _sabtShodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        private bool _tasviehNaShodehHa;

        public bool TasviehNaShodehHa
        {
            get
            {
                return _tasviehNaShodehHa;
            }
            set
            {
                Set(ref _tasviehNaShodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        private bool _factorShodehHa;

        public bool FactorShodehHa
        {
            get
            {
                return _factorShodehHa;
            }
            set
            {
                Set(ref _factorShodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        private bool _factorNashodehHa;

        public bool FactorNashodehHa
        {
            get
            {
                return _factorNashodehHa;
            }
            set
            {
                Set(ref _factorNashodehHa, value);
                ApplyFilterOnFactors("");
            }
        }

        /// <summary>
        /// The filter matches this value against FactorListViewModel's enum members.
        /// </summary>
        private FactorListViewModel.SearchTimeTypeEnum _searchTimeType;

        public FactorListViewModel.SearchTimeTypeEnum SearchTimeType
        {
            get { return _searchTimeType; }
            set
            {
                Set(ref _searchTimeType, value);
                ApplyFilterOnFactors("");
            }
        }

        public FrooshgahRelayCommand NoeSanadCheckedCommand { get; set; }

        private void NoeSanadCheckedSanadAnbarAction(object obj)
        {
        }

        public FrooshgahRelayCommand<string> SearchCommand { get; set; }

        /// <summary>
        /// Search text is compared for equality with TarikhShamsi and as a substring of
        /// ShomarehSanad. Other callers pass "", which String.Contains treats as found.
        /// </summary>
        private void SearchSanadAnbarAction(string text)
        {
            ApplyFilterOnFactors(text);
        }

        private EList<AsnadAnbar> _sanadList;

        /// <summary>
        /// A new list clears the detail rows, because the previously selected document may no
        /// longer be shown.
        /// </summary>
        public EList<AsnadAnbar> SanadList
        {
            get { return _sanadList; }
            set
            {
                Set(ref _sanadList, value);
                SelectedFactorRadifha = null;
                RaisePropertyChanged("SelectedFactorRadifha");
            }
        }

        private AsnadAnbar _selectedSanadRadif;
        public AsnadAnbar SelectedSanadRadif
        {
            get
            {
                return _selectedSanadRadif;
            }
            // EbtalAvailable and TabdilBeFactorAvailable are computed from the selection, so their
            // change notices are raised here.
            set
            {
                Set(ref _selectedSanadRadif, value);
                RaisePropertyChanged("EbtalAvailable");
                RaisePropertyChanged("TabdilBeFactorAvailable");
            }
        }


        private DateTime _fromDate;

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                Set(ref _fromDate, value);
                ApplyFilterOnFactors("");
            }
        }
        private DateTime _toDate;

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                Set(ref _toDate, value);
                ApplyFilterOnFactors("");
            }
        }

        

        /// <summary>
        /// Rebuilds SanadList from the filters. A document passes only if its warehouses match (or
        /// -1 is selected), its type is checked, its state matches an enabled flag, and it has a
        /// Tarikh inside the chosen time window. Its number or date must also match the search
        /// text, and it must belong to the current fiscal period. Only the Tasvieh, Chap and Ebtal
        /// states are tested, paired with SabtShodehHa, TalighShodehHa and EbtalShodehHa.
        /// </summary>
        private void ApplyFilterOnFactors(string searchText = "")
        {
            if (!_formLoaded)
            {
                return;
            }
            var firstDayOfWeek = FirstDayOfWeek;
            var selectedNoeSanadList = NoeSanadAnbarList.Where(noeSanadAnbar => (bool)noeSanadAnbar.UIItem).Select(noeSanad => (int?)noeSanad.ID).ToList();
            var dorehMaliJari = PublicFunctions.DorehMaliJari;
            DateTime? tarikhShoro = null, tarikhPayan = null;
            if (dorehMaliJari != null)
            {
                tarikhShoro = dorehMaliJari.TarikhShoro;
                tarikhPayan = dorehMaliJari.TarikhPayan;
            }

            // Without a current fiscal period the method shows an error and returns, leaving the
            // previous list in place.
            if (!tarikhShoro.HasValue || !tarikhPayan.HasValue)
            {
                PersianRadWindow.Error("سال مالی جاری یافت نشد");
                return;
            }

            // The queryable is replaced on every refresh, and the previous one is disposed here.
            // Closing and Disposing dispose the current one.
            _disposableAsnadAnbar?.Dispose();
            // Between includes the whole ToDate day: a ToDate of 10:30 on some day becomes the
            // next midnight, and the test uses a strict <.
            var toDateEnd = _toDate.Date.AddDays(1);
            _disposableAsnadAnbar =  ForooshgahContext.DisposableAsnadAnbar;
            // ThisWeek runs from FirstDayOfWeek to now. ThisMonth compares only the two characters
            // at index 5 of the Shamsi date strings, while the last clause still limits results to
            // the current fiscal period.
            var sanadList = _disposableAsnadAnbar.Where(sanad =>
                    (SelectedAnbarMabda.ID == -1 || sanad.AnbarID == SelectedAnbarMabda.ID) &&
                    (SelectedAnbarMaghsad.ID == -1 || sanad.AnbarMaghsadID == SelectedAnbarMaghsad.ID) &&
                    selectedNoeSanadList.Contains(sanad.NoeSanadAnbarID) &&
                        ((sanad.State == EntityState.Tasvieh && SabtShodehHa) ||
                         (sanad.State == EntityState.Chap && TalighShodehHa) ||
                         (sanad.State == EntityState.Ebtal && EbtalShodehHa)) &&
                        sanad.Tarikh != null &&
                        (SearchTimeType == FactorListViewModel.SearchTimeTypeEnum.Today &&
                                                     ((DateTime)sanad.Tarikh).Date == DateTime.Today.Date ||
                                                     SearchTimeType == FactorListViewModel.SearchTimeTypeEnum.ThisWeek &&
                                                     sanad.Tarikh >= firstDayOfWeek &&
                                                     sanad.Tarikh <= DateTime.Now ||
                                                     SearchTimeType == FactorListViewModel.SearchTimeTypeEnum.ThisMonth &&
                                                     sanad.TarikhShamsi.Substring(5, 2) ==
                                                     PersianDateUtil
                                                         .GetPersianDate(DateTime.Now, false)
                                                         .Substring(5, 2) ||
                                                     SearchTimeType == FactorListViewModel.SearchTimeTypeEnum.ThisSalMali &&
                                                     sanad.DorehMaliID == dorehMaliJari.ID ||
                                                     SearchTimeType == FactorListViewModel.SearchTimeTypeEnum.Between &&
                                                     sanad.Tarikh >= _fromDate &&
                                                     sanad.Tarikh < toDateEnd) &&
                            (sanad.TarikhShamsi == searchText || sanad.ShomarehSanad.ToString().Contains(searchText)) &&
                            sanad.DorehMaliID == dorehMaliJari.ID);

            // The branch condition is added to the same query before it is materialized.
            if (SelectedShobeh != null)
            {
                sanadList = sanadList.Where(x => x.ShobehID == selectedShobeh.ID);
            }

            
            // SanadList is assigned before the sum, so MajmooSarjam always reflects the list now
            // shown.
            SanadList = sanadList.ToEList();


            MajmooSarjam = SanadList.AsEnumerable().Sum(f =>
            {
                return f.SarJam;
            });

            // Restores the detail rows for the kept selection, or selects the first row of the new
            // list.
            SanadSelectionChangedSanadAnbarAction();
        }

        #region Shobeh

        public List<VahedSenfi> ShoabList => ForooshgahContext.VahedSenfi.ToList();

        private ObservableCollection<VahedSenfi> _allowedShoab = new ObservableCollection<VahedSenfi>();

        public ObservableCollection<VahedSenfi> AllowedShoab
        {
            get => _allowedShoab;
            set => Set(ref _allowedShoab, value);
        }

        private VahedSenfi selectedShobeh;

        public VahedSenfi SelectedShobeh
        {
            get => selectedShobeh;
            set
            {
                Set(ref selectedShobeh, value);
                ApplyFilterOnFactors("");
            }
        }

        /// <summary>
        /// The branch picker appears only when branches are configured and no current branch is
        /// fixed.
        /// </summary>
        public bool ShobehVisibility => ConfigHelper.GetShobeh() && App.ShobehJari == -1;

        #endregion

        /// <summary>
        /// Weeks start on Saturday. Since DayOfWeek counts Sunday as 0, a Sunday goes back 1 day
        /// and a Friday (5) goes back 6 days, both landing on Saturday midnight.
        /// </summary>
        private DateTime FirstDayOfWeek
        {
            get
            {
                switch (DateTime.Now.DayOfWeek)
                {
                    case DayOfWeek.Saturday:
                        return DateTime.Now.Date.AddDays(0);
                    default:
                    {
                        int dayDif = (int)DateTime.Now.DayOfWeek + 1;
                        return DateTime.Now.Date.AddDays(-1 * dayDif);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Both paths refresh the list once: the first through the SelectedShobeh setter (even when
        /// it is set to null), the second directly.
        /// </summary>
        public override void Loading()
        {
            if (App.ShobehJari == -1)
            {

                int shobehId = ForooshgahContext.ShobehUserSettings.ShobehJari;
                SelectedShobeh = shobehId != -1 ? ForooshgahContext.VahedSenfi.Where(s => s.ID == shobehId).SingleOrDefault() : null;
            }
            else
            {
                ApplyFilterOnFactors();
            }
        }

        /// <summary>
        /// Releases the queryable and clears the field, and returns true so that closing can
        /// proceed.
        /// </summary>
        public override bool Closing()
        {
            if (_disposableAsnadAnbar != null)
                _disposableAsnadAnbar.Dispose();
            _disposableAsnadAnbar = null;
            return true;
        }

        public override void Disposing()
        {
            if (_disposableAsnadAnbar != null)
                _disposableAsnadAnbar.Dispose();
        }

        public FrooshgahRelayCommand EbtalCommand { get; set; }
        /// <summary>
        /// Re-queries the SanadAnbar on every read, and requires both the document's own
        /// EbtalAvailable() and the base CanEdit.
        /// </summary>
        public bool EbtalAvailable => 
            SelectedSanadRadif is not null &&
            ForooshgahContext.SanadAnbar.Where(sanad => sanad.ID == SelectedSanadRadif.SanadID).SingleOrDefault() is { } sanad
            && sanad.EbtalAvailable() && base.CanEdit;

        /// <summary>
        /// True whenever the selected row's SanadAnbar exists; no other condition is checked.
        /// </summary>
        public bool TabdilBeFactorAvailable => SelectedSanadRadif is not null &&
                                               ForooshgahContext.SanadAnbar
                                                   .Where(sanad => sanad.ID == SelectedSanadRadif.SanadID)
                                                   .SingleOrDefault() is { };

        /// <summary>
        /// Checks run in this order: the fiscal period must be active, the user confirms, and the
        /// document is loaded. Errors then block the Ebtal, while warnings require a second
        /// confirmation. Ebtal runs only when EbtalAvailable() was true, and the list is then
        /// refreshed.
        /// </summary>
        private void EbtalSanadAnbarAction(object obj)
        {
            if (!ForooshgahContext.DorehMaliJariIsDorehMaliFaal())
            {
                PersianRadWindow.Error("امکان ابطال سند در دوره مالی بسته شده وجود ندارد");
                return;
            }

            var ebtalConfirm = PersianRadWindow.Confirm("آیا از ابطال این سند اطمینان دارید؟");
            if (!ebtalConfirm)
            {
                return;
            }

            if (ForooshgahContext.SanadAnbar.Where(sanad => sanad.ID == SelectedSanadRadif.SanadID).SingleOrDefault() is not { } sanad)
                return;


            // EbtalAvailable() is called before EbtalErrors and EbtalWarnings are read, and its
            // result is saved for the final check.
            bool ebtalAvailable = sanad.EbtalAvailable();
            if (sanad.EbtalErrors.Length > 0)
            {
                PersianRadWindow.Error(sanad.EbtalErrors);
                return;
            }
            else if (sanad.EbtalWarnings.Length > 0)
            {
                bool ebtalWarningConfirm =
                    PersianRadWindow.Confirm(sanad.EbtalWarnings + Environment.NewLine + "آیا از ابطال این سند اطمینان دارید؟");
                if (!ebtalWarningConfirm)
                {
                    return;
                }
            }
            

            if(ebtalAvailable)
            {
                    sanad.Ebtal();
                    PersianRadWindow.Message("عملیات ابطال سند با موفقیت انجام شد");
                    ApplyFilterOnFactors("");
                
            }
        }
        #endregion
    }
}
