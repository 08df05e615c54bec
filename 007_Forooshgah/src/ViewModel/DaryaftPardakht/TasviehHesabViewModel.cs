/*
 * Lets the user pick a party, loads that party's invoices from AsnadForTasvieh ordered by date,
 * and on the receipt or payment command builds a SanadTasvieh and opens it in a new
 * TasviehHesabDaryaftPardakhtViewModel window. Setting TarafHesab reloads SanadList and raises
 * Mandeh. After the navigation, the tab id recorded by CurrentTabId becomes the current tab again.
 */
using System.Collections.Generic;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using GalaSoft.MvvmLight.Messaging;

namespace Forooshgah.ViewModel.DaryaftPardakht
{
    /// <summary>
    /// Settlement of a party's account: the party's confirmed invoices that still have a balance;
    /// the selected one (all when none is selected) is settled by a receipt or a payment on the
    /// settlement screen.
    /// </summary>
    internal class TasviehHesabViewModel : ViewModel
    {
        int _pageId;

        public TasviehHesabViewModel(TarafHesab tarafHesab = null)
        {
            TarafHesabList = ForooshgahContext.TarafHesabBirooniGheyrMotefaregheh.ToList<TarafHesab>();
            DaryaftCommand = new FrooshgahRelayCommand(obj => Tasvieh(true));
            PardakhtCommand = new FrooshgahRelayCommand(obj => Tasvieh(false));
            // TarafHesab is set last, after the list and commands exist, because its setter loads
            // the invoices. A party passed in is swapped for the list item with the same ID so the
            // selection matches an entry; when none matches, the passed object is kept.
            TarafHesab = tarafHesab == null ? null : TarafHesabList.FirstOrDefault(t => t.ID == tarafHesab.ID) ?? tarafHesab;
        }

        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.TasviehTarafHesab);

        public List<TarafHesab> TarafHesabList { get; }

        TarafHesab _tarafHesab;
        public TarafHesab TarafHesab
        {
            get => _tarafHesab;
            set
            {
                Set(ref _tarafHesab, value);
                LoadSanadList();
            }
        }

        List<Asnad> _sanadList = new List<Asnad>();
        public List<Asnad> SanadList { get => _sanadList; set => Set(ref _sanadList, value); }

        Asnad _selectedSanad;
        public Asnad SelectedSanad { get => _selectedSanad; set => Set(ref _selectedSanad, value); }

        public decimal Mandeh => TarafHesab?.Mandeh ?? 0;

        public FrooshgahRelayCommand DaryaftCommand { get; set; }
        public FrooshgahRelayCommand PardakhtCommand { get; set; }

        public override int CurrentTabId(int id)
        {
            _pageId = id;
            return base.CurrentTabId(id);
        }

        void LoadSanadList()
        {
            // With no party, the query runs for id 0.
            var id = TarafHesab?.ID ?? 0;
            SanadList = ForooshgahContext.AsnadForTasvieh.Where(a => a.TarafMoghabelID == id).OrderBy(a => a.Tarikh).ToList();
            RaisePropertyChanged(nameof(Mandeh));
        }

        /// <summary>The settlement of the chosen invoices, each paid by its whole balance.</summary>
        public SanadTasvieh CreateSanadTasvieh()
        {
            var chosen = SelectedSanad != null ? new List<Asnad> { SelectedSanad } : SanadList;
            var sanadTasvieh = new SanadTasvieh { TarafMoghabel = TarafHesab, Sandooghdar = ForooshgahContext.LoggedInSandooghdar };
            // AfterCreation runs before any row is added.
            sanadTasvieh.AfterCreation();
            // Each row fetches the invoice again by SanadID and settles its full Mandeh, so
            // invoices with balances 400 and 250 give rows of 400 and 250.
            foreach (var asnad in chosen)
                sanadTasvieh.Radifha.Add(new RadifSanadTasvieh { Factor = ForooshgahContext.SanadKalaWithIDWithoutTarafMoghabelAndFetch(asnad.SanadID), MablaghTasviehAinFactor = asnad.Mandeh });
            return sanadTasvieh;
        }

        /// <summary>A receipt settles what the party owes, a payment what it is owed.</summary>
        void Tasvieh(bool daryaft)
        {
            // Both commands stop here when there is no party or nothing to settle.
            if (TarafHesab == null || SanadList.Count == 0)
            {
                PersianRadWindow.Error("فاکتوری برای تسویه وجود ندارد");
                return;
            }
            var sanadTasvieh = CreateSanadTasvieh();
            // The direction comes from the settlement just built: pressing receipt when
            // ShouldCreateDaryaft is false, or payment when it is true, only shows an error.
            if (sanadTasvieh.ShouldCreateDaryaft != daryaft)
            {
                PersianRadWindow.Error(daryaft ? "مانده فاکتورهای انتخاب شده قابل دریافت نیست" : "مانده فاکتورهای انتخاب شده قابل پرداخت نیست");
                return;
            }
            Messenger.Default.Send(new NavigationMessage
            {
                WindowTitle = "تسویه حساب طرف حساب",
                ViewModel = new TasviehHesabDaryaftPardakhtViewModel(true, sanadTasvieh),
                WindowMessageType = WindowMessageType.New
            });
            // Makes the tab recorded by CurrentTabId current again once the navigation message is
            // sent.
            App.CurrentTabId = _pageId;
        }
    }
}
