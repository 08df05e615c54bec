/*
 * Invoice list screen for the given document kinds. The state flags, period, branch and search
 * text feed the static Filter query, whose result fills SanadList and the MajmooSarjam total.
 * Selecting a row loads its items, and edit, sale return, cancel and delete act on the selected
 * invoice; edit and sale return open a FactorViewModel through a navigation message. After each
 * navigation, the tab id captured by CurrentTabId becomes current again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Forooshgah.UIModel;
using Commons.Reactive;
using Forooshgah.Helper;
using GalaSoft.MvvmLight.Messaging;
using Mercury.Framework;

namespace Forooshgah.ViewModel.KharidForoosh
{
    /// <summary>
    /// Lists the invoices of the kinds passed in, filtered by state, period, branch and search
    /// text. Every filter setter re-runs ApplyFilterOnFactors.
    /// </summary>
    public class FactorListViewModel : ViewModel
    {
        /// <summary>
        /// These are the states the constructor accepts. Only TalighShodeh, EbtalShodeh,
        /// TasviehShodeh and TasviehNaShodeh turn on a filter flag; TalighNashodeh and
        /// EbtalNaShodeh have no effect.
        /// </summary>
        public enum FactorState
        {
            TalighShodeh,
            TalighNashodeh,
            EbtalShodeh,
            EbtalNaShodeh,
            TasviehShodeh,
            TasviehNaShodeh
        }

        /// <summary>
        /// These are the period kinds Filter understands. Between filters on Tarikh and AsliBetween
        /// on TarikhFactorAsli, both from FromDate through the whole of ToDate.
        /// </summary>
        public enum SearchTimeTypeEnum
        {
            Today,
            ThisWeek,
            ThisMonth,
            ThisSalMali,
            Between,
            AsliBetween
        }

        /// <summary>
        /// Stays false while the constructor runs, so ApplyFilterOnFactors does nothing until
        /// construction ends.
        /// </summary>
        readonly bool _formLoaded;
        readonly List<NoeSanad> _noeSanadList;
        int PageId;

        public FactorListViewModel(List<NoeSanad> noeSanadList, List<FactorState> factorStates = null)
        {
            _noeSanadList = noeSanadList;
            // Fields are set directly, because going through the FromDate and ToDate setters would
            // switch SearchTimeType to Between.
            _fromDate = DateTime.Now;
            _toDate = DateTime.Now;
            _searchTimeType = SearchTimeTypeEnum.Today;
            // Without states given, the list starts with settled and unsettled confirmed invoices.
            foreach (var state in factorStates ?? new List<FactorState> { FactorState.TasviehShodeh, FactorState.TasviehNaShodeh })
            {
                switch (state)
                {
                    case FactorState.TalighShodeh: _talighShodehHa = true; break;
                    case FactorState.EbtalShodeh: _ebtalShodehHa = true; break;
                    case FactorState.TasviehShodeh: _tasviehShodehHa = true; break;
                    case FactorState.TasviehNaShodeh: _tasviehNaShodehHa = true; break;
                }
            }
            // A null search text is passed on as empty, which skips the text filter.
            SearchCommand = new FrooshgahRelayCommand<string>(text => ApplyFilterOnFactors(text ?? ""));
            SanadSelectionChangedCommand = new FrooshgahRelayCommand(SanadSelectionChangedAction);
            SanadMouseDoubleClickCommand = new FrooshgahRelayCommand(EditAction);
            EditCommand = new FrooshgahRelayCommand(EditAction);
            EbtalCommand = new FrooshgahRelayCommand(EbtalAction);
            DeleteCommand = new FrooshgahRelayCommand(DeleteAction);
            SodoorBargashtiCommand = new FrooshgahRelayCommand(SodoorBargashtiAction);
            _formLoaded = true;
        }

        public override bool HasPermission => true;

        public FrooshgahRelayCommand<string> SearchCommand { get; set; }
        public FrooshgahRelayCommand SanadSelectionChangedCommand { get; set; }
        public FrooshgahRelayCommand SanadMouseDoubleClickCommand { get; set; }
        public FrooshgahRelayCommand EditCommand { get; set; }
        public FrooshgahRelayCommand EbtalCommand { get; set; }
        public FrooshgahRelayCommand DeleteCommand { get; set; }
        public FrooshgahRelayCommand SodoorBargashtiCommand { get; set; }

        bool _talighShodehHa, _ebtalShodehHa, _tasviehShodehHa, _tasviehNaShodehHa;
        /// <summary>
        /// Each flag setter re-queries, even when the value does not change.
        /// </summary>
        public bool TalighShodehHa { get => _talighShodehHa; set { Set(ref _talighShodehHa, value); ApplyFilterOnFactors(); } }
        public bool EbtalShodehHa { get => _ebtalShodehHa; set { Set(ref _ebtalShodehHa, value); ApplyFilterOnFactors(); } }
        public bool TasviehShodehHa { get => _tasviehShodehHa; set { Set(ref _tasviehShodehHa, value); ApplyFilterOnFactors(); } }
        public bool TasviehNaShodehHa { get => _tasviehNaShodehHa; set { Set(ref _tasviehNaShodehHa, value); ApplyFilterOnFactors(); } }

        SearchTimeTypeEnum _searchTimeType;
        public SearchTimeTypeEnum SearchTimeType { get => _searchTimeType; set { Set(ref _searchTimeType, value); ApplyFilterOnFactors(); } }

        DateTime _fromDate, _toDate;
        /// <summary>
        /// Changing either date switches the period to Between, and that setter re-runs the query.
        /// </summary>
        public DateTime FromDate { get => _fromDate; set { Set(ref _fromDate, value); SearchTimeType = SearchTimeTypeEnum.Between; } }
        public DateTime ToDate { get => _toDate; set { Set(ref _toDate, value); SearchTimeType = SearchTimeTypeEnum.Between; } }

        VahedSenfi _selectedShobeh;
        public VahedSenfi SelectedShobeh { get => _selectedShobeh; set { Set(ref _selectedShobeh, value); ApplyFilterOnFactors(); } }
        public List<VahedSenfi> ShoabList => ForooshgahContext.VahedSenfi.ToList();
        /// <summary>
        /// The branch picker shows only when branches are enabled in config and no current branch
        /// is fixed, that is, App.ShobehJari is -1.
        /// </summary>
        public bool ShobehVisibility => ConfigHelper.GetShobeh() && App.ShobehJari == -1;

        decimal _majmooSarjam;
        public decimal MajmooSarjam { get => _majmooSarjam; set => Set(ref _majmooSarjam, value); }

        EList<Asnad> _sanadList;
        public EList<Asnad> SanadList
        {
            get => _sanadList;
            set
            {
                Set(ref _sanadList, value);
                // A new list clears the item rows shown for the previous selection.
                SelectedFactorRadifha = null;
            }
        }

        Asnad _selectedSanadRadif;
        public Asnad SelectedSanadRadif
        {
            get => _selectedSanadRadif;
            set
            {
                Set(ref _selectedSanadRadif, value);
                // EbtalAvailable depends on the selection, so it is raised along with it.
                RaisePropertyChanged(nameof(EbtalAvailable));
            }
        }

        List<RadifSanadKala> _selectedFactorRadifha;
        public List<RadifSanadKala> SelectedFactorRadifha { get => _selectedFactorRadifha; set => Set(ref _selectedFactorRadifha, value); }

        /// <summary>
        /// Fetched from ForooshgahContext on every read, so each use gets a separate fetch of the
        /// invoice.
        /// </summary>
        SanadKala SelectedFactor => SelectedSanadRadif == null ? null : ForooshgahContext.SanadKalaWithIDWithoutTarafMoghabelAndFetch(SelectedSanadRadif.SanadID);

        /// <summary>
        /// False with no selection; otherwise the invoice's own EbtalAvailable decides.
        /// </summary>
        public bool EbtalAvailable => SelectedFactor is { } factor && factor.EbtalAvailable();

        public override int CurrentTabId(int id)
        {
            // Kept so the edit and return actions can make this tab current again after opening a
            // new one.
            PageId = id;
            return base.CurrentTabId(id);
        }

        public override void Loading() => ApplyFilterOnFactors();

        /// <summary>
        /// Re-queries the invoices from the current filters. Nothing happens until the constructor
        /// has finished or when there is no current financial year.
        /// </summary>
        public void ApplyFilterOnFactors(string searchText = "")
        {
            if (!_formLoaded)
                return;
            var today = DateTime.Today;
            // Weeks start on Saturday: Wednesday (DayOfWeek 3) goes back 4 days, Sunday (0) goes
            // back 1 day, and Saturday stays.
            var firstDayOfWeek = today.AddDays(today.DayOfWeek == DayOfWeek.Saturday ? 0 : -((int)today.DayOfWeek + 1));
            // A fixed current branch (App.ShobehJari other than -1) wins over the picker; with
            // neither, -1 means all branches.
            SetSanadList(Filter(searchText, firstDayOfWeek, null, _noeSanadList, TasviehShodehHa, TasviehNaShodehHa, TalighShodehHa, EbtalShodehHa,
                SearchTimeType, FromDate, ToDate, null, App.ShobehJari != -1 ? App.ShobehJari : SelectedShobeh?.ID ?? -1));
        }

        protected void SetSanadList(List<Asnad> list)
        {
            // A null result, such as when no current financial year exists, leaves the previous
            // list and total as they were.
            if (list == null)
                return;
            SanadList = list.ToEList();
            MajmooSarjam = list.Sum(f => f.SarJam);
        }

        /// <summary>
        /// The current year's invoices (and suspended ones not yet filed under a year) of the given
        /// kinds in the chosen states and period, of the warehouse, cashier and branch when given
        /// (-1 or 0 for all branches); null without a current financial year.
        /// </summary>
        protected static List<Asnad> Filter(string searchText, DateTime firstDayOfWeek, Anbar anbar, List<NoeSanad> noeSanads, bool tasvieh, bool tasviehNashodeh,
            bool taligh, bool ebtal, SearchTimeTypeEnum timeType, DateTime from, DateTime to, Karmand sandooghdar, int shobehId)
        {
            var dorehMaliJari = ForooshgahContext.DorehMaliJari;
            if (dorehMaliJari == null)
            {
                PersianRadWindow.Error("سال مالی جاری یافت نشد");
                return null;
            }
            var dorehMaliId = dorehMaliJari.ID;
            var noeSanadList = noeSanads.Select(n => (NoeSanad?)n).ToList();
            var today = DateTime.Today;
            var tomorrow = today.AddDays(1);
            var month = Sanad.Shamsi(DateTime.Now).Substring(0, 8);
            // Adding a day makes the end day exclusive: FromDate on the 1st and ToDate on the 3rd,
            // at any times, cover the 1st at 00:00 up to just before the 4th at 00:00.
            DateTime fromDate = from.Date, toDate = to.Date.AddDays(1);

            // Invoices of the current year and those with no year at all both match. Only states
            // whose flag is set pass: Chap with taligh, Ebtal with ebtal, and Confirmed split by
            // VazeyatTasvieh between tasvieh and tasviehNashodeh. With all four flags false, the
            // list is empty.
            var query = ForooshgahContext.Asnad.Where(sanad => noeSanadList.Contains(sanad.NoeSanad) && (sanad.DorehMaliID == dorehMaliId || sanad.DorehMaliID == null) &&
                ((sanad.State == EntityState.Chap && taligh) ||
                 (sanad.State == EntityState.Ebtal && ebtal) ||
                 (sanad.State == EntityState.Confirmed && sanad.VazeyatTasvieh == VazeyatTasvieh.Tasvieh && tasvieh) ||
                 (sanad.State == EntityState.Confirmed && sanad.VazeyatTasvieh != VazeyatTasvieh.Tasvieh && tasviehNashodeh)));
            switch (timeType)
            {
                case SearchTimeTypeEnum.Today:
                    query = query.Where(sanad => sanad.Tarikh >= today && sanad.Tarikh < tomorrow);
                    break;
                case SearchTimeTypeEnum.ThisWeek:
                    query = query.Where(sanad => sanad.Tarikh >= firstDayOfWeek && sanad.Tarikh < tomorrow);
                    break;
                case SearchTimeTypeEnum.ThisMonth:
                    // ThisMonth compares text: TarikhShamsi must begin with the first eight
                    // characters of the current Shamsi date.
                    query = query.Where(sanad => sanad.TarikhShamsi.StartsWith(month));
                    break;
                case SearchTimeTypeEnum.Between:
                    query = query.Where(sanad => sanad.Tarikh >= fromDate && sanad.Tarikh < toDate);
                    break;
                case SearchTimeTypeEnum.AsliBetween:
                    query = query.Where(sanad => sanad.TarikhFactorAsli >= fromDate && sanad.TarikhFactorAsli < toDate);
                    break;
            }
            // A value of zero or -1 skips the branch filter.
            if (shobehId > 0)
                query = query.Where(sanad => sanad.ShobehID == shobehId);
            // A null warehouse, or one with an ID of 0 or less, is not filtered on, and neither is
            // a null cashier.
            if (anbar != null && anbar.ID > 0)
                query = query.Where(sanad => sanad.AnbarID == anbar.ID);
            if (sandooghdar != null)
                query = query.Where(sanad => sanad.SandooghdarID == sandooghdar.ID);
            // Newest first by ID.
            var list = query.OrderByDescending(sanad => sanad.ID).ToList();
            // The text filter runs in memory on the fetched list and keeps an exact TarikhShamsi
            // match or any part of ShomarehSanad, so 12 matches invoice 112.
            if (!string.IsNullOrEmpty(searchText))
                list = list.Where(sanad => sanad.TarikhShamsi == searchText || sanad.ShomarehSanad.ToString().Contains(searchText)).ToList();
            return list;
        }

        void SanadSelectionChangedAction(object obj = null)
        {
            // Null when nothing is selected, which empties the item grid.
            SelectedFactorRadifha = SelectedFactor?.Radifha.ToList();
        }

        void EditAction(object obj)
        {
            if (SelectedSanadRadif == null)
            {
                PersianRadWindow.NoRowSelectedError();
                return;
            }
            // The invoice opens in a new window through the Messenger, and the tab recorded by
            // CurrentTabId is restored right after.
            Messenger.Default.Send(new NavigationMessage
            {
                ViewModel = new FactorViewModel(SelectedSanadRadif),
                WindowMessageType = WindowMessageType.New,
                WindowTitle = SelectedSanadRadif.OnvanNoeSanad,
            });
            App.CurrentTabId = PageId;
        }

        /// <summary>A sale return of the selected sale invoice, opened on the invoice screen.</summary>
        void SodoorBargashtiAction(object obj)
        {
            // Only confirmed sale invoices qualify; a suspended or cancelled sale, or any other
            // kind, shows an error.
            if (SelectedSanadRadif == null || SelectedSanadRadif.NoeSanad != NoeSanad.Foroosh || SelectedSanadRadif.State != EntityState.Confirmed)
            {
                PersianRadWindow.Error("فقط از فاکتور فروش ثبت شده می توان برگشتی صادر کرد");
                return;
            }
            // A new BargashtAzForoosh document with SanadID 0 opens, with the source invoice's
            // SanadID passed alongside it.
            Messenger.Default.Send(new NavigationMessage
            {
                ViewModel = new FactorViewModel(new Asnad { SanadID = 0, NoeSanad = NoeSanad.BargashtAzForoosh }, SelectedSanadRadif.SanadID),
                WindowMessageType = WindowMessageType.New,
                WindowTitle = "برگشت از فروش",
            });
            App.CurrentTabId = PageId;
        }

        void EbtalAction(object obj)
        {
            // Checked before the selection, so with a closed financial year no confirmation is
            // asked.
            if (!ForooshgahContext.DorehMaliJariIsDorehMaliFaal())
            {
                PersianRadWindow.Error("امکان ابطال سند در دوره مالی بسته شده وجود ندارد");
                return;
            }
            if (!(SelectedFactor is { } factor) || !PersianRadWindow.Confirm("آیا از ابطال این سند اطمینان دارید؟"))
                return;
            // EbtalAvailable runs before EbtalErrors and EbtalWarnings are read; its return value
            // is not used here.
            factor.EbtalAvailable();
            // Errors stop the cancel, while warnings only ask for a second confirmation.
            if (factor.EbtalErrors.Length > 0)
            {
                PersianRadWindow.Error(factor.EbtalErrors);
                return;
            }
            if (factor.EbtalWarnings.Length > 0 && !PersianRadWindow.Confirm(factor.EbtalWarnings + Environment.NewLine + "آیا از ابطال این سند اطمینان دارید؟"))
                return;
            factor.Ebtal();
            PersianRadWindow.Message("عملیات ابطال سند با موفقیت انجام شد");
            // The query reruns with an empty search text, so a typed search is not reapplied.
            ApplyFilterOnFactors();
        }

        /// <summary>Only a suspended (not numbered) invoice can be deleted.</summary>
        void DeleteAction(object obj)
        {
            if (!(SelectedFactor is { } factor))
            {
                PersianRadWindow.NoRowSelectedError();
                return;
            }
            if (factor.State != EntityState.Chap)
            {
                PersianRadWindow.Error("فقط فاکتور تعلیق شده قابل حذف است");
                return;
            }
            if (!PersianRadWindow.Confirm("آیا از حذف این سند اطمینان دارید؟"))
                return;
            // The delete runs inside UnitOfWork.Run, and then the list is queried again.
            UnitOfWork.Run(() => factor.Delete());
            ApplyFilterOnFactors();
        }
    }
}
