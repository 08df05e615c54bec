/*
 * Runs one invoice screen over a FactorService that owns the document, either loaded or newly
 * made, while the view model keeps the payment rows, discounts and screen state. The search box,
 * the two Radin scales and AddKala add goods rows, and each change goes through UpdateTotals,
 * which recomputes the document totals, passes the new remainder to Payments and refreshes the
 * bindings. Save, cash settlement and suspension hand the payment rows to the service; on success
 * they may post, print and replace the tab with a fresh invoice of the same kind. A static
 * _instance marks the invoice currently shown: it is set on construction, loading and tab
 * selection, cleared on closing, and only that invoice takes scale receipts. Scale handlers are
 * subscribed in the constructor and must be removed in Disposing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Commons.Reactive;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Common;
using Forooshgah.ViewModel.Dialog;
using GalaSoft.MvvmLight.Messaging;
using Mercury.Framework;

namespace Forooshgah.ViewModel.KharidForoosh
{
    /// <summary>
    /// One invoice screen for sale and purchase invoices, their returns and orders. The document,
    /// its printing, settlement, suspension, cancellation, SMS and tax sending come from
    /// FactorService; the payment rows are kept by Payments.
    /// </summary>
    public class FactorViewModel : ViewModel
    {
        /// <summary>
        /// Shared by every invoice screen: the one constructed, loaded or selected last. Scale
        /// receipts and the customer display follow it, and only this invoice clears it when it
        /// closes.
        /// </summary>
        static FactorViewModel _instance;
        readonly FactorService _service;
        readonly NoeSanad _noeSanad;
        /// <summary>
        /// Chooses which permission HasPermission checks: the New* permission for a new document,
        /// the list permission for a stored one.
        /// </summary>
        readonly bool _isNew;
        RadifSanadKala _selectedRadifFactor;
        /// <summary>
        /// Kept so rows added after a percentage discount was set get the same percentage.
        /// </summary>
        decimal _jamTakhfifDarsadi;
        /// <summary>
        /// Tab id received through CurrentTabId; EbtalFactorAction makes it current again so
        /// CloseCurrent closes this invoice's own tab.
        /// </summary>
        int _pageId;

        /// <summary>The invoice shown last, which the customer display shows.</summary>
        public static FactorViewModel getInstance() => _instance;

        /// <summary>
        /// asnad.SanadID 0 makes a new document of asnad.NoeSanad, derived from referenceId when
        /// that is not 0; otherwise the stored document is loaded.
        /// </summary>
        public FactorViewModel(Asnad asnad, int referenceId = 0, bool editable = true, bool forList = false, TarafHesab tarafHesab = null)
        {
            // A missing kind is treated as a sale.
            _noeSanad = asnad.NoeSanad ?? NoeSanad.Foroosh;
            _isNew = asnad.SanadID == 0;
            // Must come before any use of Factor, which is read from the service.
            _service = new FactorService(asnad.SanadID, _noeSanad, referenceId, forList, editable);
            // A party passed in wins, then the party the document already has, then the first
            // party flagged IsMotefaregheh; if none is flagged it stays null.
            if (tarafHesab != null)
                Factor.TarafMoghabel = tarafHesab;
            else if (Factor.TarafMoghabel == null)
                Factor.TarafMoghabel = ForooshgahContext.TarafHesabBirooni.FirstOrDefault(t => t.IsMotefaregheh);

            ((SanadKala)Factor).UpdateTotals();
            // Totals are updated just above, so TotalRemain starts at the current remainder.
            // ZaribHesab 1 (sale, purchase return, order) makes a receipt list, -1 (purchase, sale
            // return) a payment list.
            Payments = new PaymentListViewModel(new EList<RadifSanadDaryaftPardakht>(), ZaribHesab >= 0 ? PaymentKind.Daryaft : PaymentKind.Pardakht, IsEditable)
            {
                TotalRemain = Factor.Mandeh
            };
            // Mandeh subtracts Payments.JamMablagh, so any change in the payment list raises it
            // again.
            Payments.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(Mandeh));

            SaveCommand = new FrooshgahRelayCommand(SaveFactorAction);
            TasviehCommand = new FrooshgahRelayCommand(TasviehNaghdiAction);
            PauseCommand = new FrooshgahRelayCommand(TalighFactorAction);
            EbtalCommand = new FrooshgahRelayCommand(EbtalFactorAction);
            PrintCommand = new FrooshgahRelayCommand(obj => _service.PrintFactor(true));
            SendSMSCommand = new FrooshgahRelayCommand(obj => _service.SendSMS());
            DeleteFactorCommand = new FrooshgahRelayCommand<RadifSanadKala>(DeleteRadifAction);
            var forooshi = _noeSanad == NoeSanad.Foroosh || _noeSanad == NoeSanad.Sefaresh;
            // Only active goods are searched, and on sale and order documents only saleable ones.
            // Stock is not checked, and a document without a warehouse searches with id 0.
            KalaSearchViewModel = new KalaSearchViewModel(ActiveViewModel.Factor, Factor.AnbarID ?? 0, kala => kala.Faal && (!forooshi || kala.GhabelForoosh), false);
            // A single match from the search box is added with the default amount 1.
            KalaSearchViewModel.KalaSelected += kala => AddKala(kala);
            // The scales are singletons that outlive this screen; Disposing removes these
            // handlers, and OnScaleKalaSelected ignores receipts while another invoice is current.
            RadinScaleSingelton.GetInstance.KalaSelected += OnScaleKalaSelected;
            RadinScaleMKII.GetInstance.KalaSelected += OnScaleKalaSelected;
            _instance = this;
        }

        public override bool HasPermission
        {
            get
            {
                // Kinds with no case here need no permission.
                switch (_noeSanad)
                {
                    case NoeSanad.Foroosh: return PermissionHandler.HasPermission(_isNew ? Permissions.NewFactorForoosh : Permissions.FactorForooshList);
                    case NoeSanad.Kharid: return PermissionHandler.HasPermission(_isNew ? Permissions.NewFactorKharid : Permissions.FactorKharidList);
                    case NoeSanad.BargashtAzForoosh: return PermissionHandler.HasPermission(_isNew ? Permissions.NewBargashtAzForoosh : Permissions.BargashtAzForooshList);
                    case NoeSanad.OdatKharid: return PermissionHandler.HasPermission(_isNew ? Permissions.NewOdatKharid : Permissions.OdatKharidList);
                    case NoeSanad.Sefaresh: return PermissionHandler.HasPermission(_isNew ? Permissions.NewSefaresh : Permissions.SefareshList);
                    default: return true;
                }
            }
        }

        #region Properties
        public IFactor Factor => _service.Factor;

        public PaymentListViewModel Payments { get; }

        /// <summary>+1 when the party pays this document (sale, purchase return, order), -1 when it is paid.</summary>
        int ZaribHesab => Factor is FactorKharid || Factor is BargashtAzForoosh ? -1 : 1;

        public bool IsEditable => ((SanadKala)Factor).DaryaftPardakhtGhabelVirayesh;

        public EList<RadifSanadKala> RadifSanadKalaList
        {
            get
            {
                // Raised here because UpdateTotals raises RadifSanadKalaList, so the counts are
                // refreshed whenever the rows are.
                RaisePropertyChanged(nameof(TedadRadifha));
                RaisePropertyChanged(nameof(TedadAghlam));
                return Factor.Radifha;
            }
        }

        public RadifSanadKala SelectedRadifFactor
        {
            get { return _selectedRadifFactor; }
            set { Set(ref _selectedRadifFactor, value); }
        }

        public int TedadRadifha => Factor.Radifha.Count;

        /// <summary>
        /// Sums amounts rather than rows: rows of 1.5 and 3 give 4.5 here, while TedadRadifha is 2.
        /// </summary>
        public decimal TedadAghlam => Factor.Radifha.Sum(radif => radif.Meghdar);

        public List<TarafHesabBirooni> TarafHesabList => ForooshgahContext.TarafHesabBirooni.ToList();

        public string FactorTarikhShamsi => Factor.TarikhShamsi ?? Sanad.Shamsi(DateTime.Now);

        /// <summary>What is left to settle after the payment rows entered so far.</summary>
        public decimal Mandeh => Factor.Mandeh - Payments.JamMablagh;

        /// <summary>A percentage discount given to every row.</summary>
        public decimal JamTakhfifDarsadi
        {
            get { return _jamTakhfifDarsadi; }
            set
            {
                // Setting 10 gives every existing row a Darsadi discount of 10; setting 0 marks
                // every row BiTakhfif.
                Set(ref _jamTakhfifDarsadi, value);
                foreach (var radif in Factor.Radifha)
                {
                    radif.NoeTakhfif = value == 0 ? NoeTakhfif.BiTakhfif : NoeTakhfif.Darsadi;
                    radif.TakhfifDarsadi = value;
                }
                UpdateTotals();
            }
        }

        /// <summary>An amount discount on the whole invoice, kept as a cash discount payment row.</summary>
        public decimal JamTakhfifMablaghi
        {
            get { return Payments.RadifSanadDaryaftPardakhtList.OfType<TakhfifNaghdi>().Sum(t => t.Mablagh); }
            set
            {
                // ToList takes a copy so the list can be changed inside the loop. A value of 0 or
                // less only removes the existing discount rows.
                foreach (var takhfif in Payments.RadifSanadDaryaftPardakhtList.OfType<TakhfifNaghdi>().ToList())
                    Payments.RadifSanadDaryaftPardakhtList.Remove(takhfif);
                if (value > 0)
                    Payments.RadifSanadDaryaftPardakhtList.Add(new TakhfifNaghdi { Mablagh = value });
                RaisePropertyChanged(nameof(JamTakhfifMablaghi));
            }
        }

        /// <summary>The search box of the screen: a barcode, code or title typed there adds its goods row.</summary>
        public KalaSearchViewModel KalaSearchViewModel { get; }

        public FrooshgahRelayCommand SaveCommand { get; set; }
        public FrooshgahRelayCommand TasviehCommand { get; set; }
        public FrooshgahRelayCommand PauseCommand { get; set; }
        public FrooshgahRelayCommand EbtalCommand { get; set; }
        public FrooshgahRelayCommand PrintCommand { get; set; }
        public FrooshgahRelayCommand SendSMSCommand { get; set; }
        public FrooshgahRelayCommand<RadifSanadKala> DeleteFactorCommand { get; set; }
        #endregion

        /// <summary>
        /// Adds goods to the invoice: a good already on it gets the amount added to its row, a new
        /// one gets a row at the purchase price on purchase kinds and the sale price otherwise.
        /// </summary>
        public void AddKala(Kala kala, decimal meghdar = 1)
        {
            if (kala == null) return;
            // Rows are matched by the good's ID; rows without a good never match.
            var radif = Factor.Radifha.FirstOrDefault(r => r.Kala != null && r.Kala.ID == kala.ID);
            // A good already on the invoice gets the amount added, so a row of 2 plus a scale
            // weight of 0.75 becomes 2.75. A new row with no overall percentage gets a null
            // discount kind, not BiTakhfif.
            if (radif != null)
                radif.Meghdar += meghdar;
            else
                Factor.Radifha.Add(new RadifSanadKala
                {
                    Kala = kala,
                    Vahed = kala.Vahed,
                    Meghdar = meghdar,
                    BahayeVahed = Factor is FactorKharid || Factor is OdatKharid ? kala.Gheymat : kala.GheymatForoosh,
                    NoeTakhfif = _jamTakhfifDarsadi == 0 ? (NoeTakhfif?)null : NoeTakhfif.Darsadi,
                    TakhfifDarsadi = _jamTakhfifDarsadi
                });
            UpdateTotals();
        }

        void DeleteRadifAction(RadifSanadKala radif)
        {
            // A null argument removes the selected row instead.
            Factor.Radifha.Remove(radif ?? SelectedRadifFactor);
            UpdateTotals();
        }

        public void UpdateTotals()
        {
            ((SanadKala)Factor).UpdateTotals();
            // Totals are recomputed before the remainder is read, so Payments gets the new value.
            Payments.TotalRemain = Factor.Mandeh;
            RaisePropertyChanged(nameof(RadifSanadKalaList));
            RaisePropertyChanged(nameof(Factor));
            RaisePropertyChanged(nameof(Mandeh));
        }

        /// <summary>Confirms the invoice with the payment rows entered.</summary>
        [KeyMapping(Key.F3, ModifierKeys.None)]
        public void SaveFactorAction(object obj = null)
        {
            // Totals are refreshed first so the service settles against the current remainder; on
            // failure nothing further happens.
            UpdateTotals();
            if (_service.TasviehGheyrNaghdi(Payments.RadifSanadDaryaftPardakhtList, false))
                AfterConfirm(true, true);
        }

        [KeyMapping(Key.F2, ModifierKeys.None)]
        public void TasviehNaghdiAction(object obj = null) => DirectTasvieh(true, true);

        /// <summary>
        /// Confirms the invoice, paying in cash what the payment rows leave unsettled. chap prints
        /// it afterwards and bastan opens a new invoice in its place.
        /// </summary>
        public bool DirectTasvieh(bool chap, bool bastan)
        {
            UpdateTotals();
            // A copy, so the cash row never enters the screen's own payment list, even when the
            // service refuses.
            var radifha = new EList<RadifSanadDaryaftPardakht>(Payments.RadifSanadDaryaftPardakhtList);
            // Remainder 100,000 with rows of 60,000 adds a cash row of 40,000; when the rows cover
            // the remainder or exceed it, no cash row is added.
            var naghd = Factor.Mandeh - radifha.Sum(r => r.Mablagh);
            if (naghd > 0)
                radifha.Add(new Naghdi { Mablagh = naghd });
            if (!_service.TasviehGheyrNaghdi(radifha, false))
                return false;
            AfterConfirm(chap, bastan);
            return true;
        }

        void AfterConfirm(bool chap, bool bastan)
        {
            // Posting, SMS and printing all run before NewFactor replaces the tab, so they act on
            // this document.
            _service.PostFactorToSamanehMovdian(1);
            _service.SendSMS();
            if (chap)
                _service.PrintFactor();
            if (bastan)
                NewFactor();
        }

        [KeyMapping(Key.T, ModifierKeys.Control)]
        public void TalighFactorAction(object obj = null)
        {
            UpdateTotals();
            if (_service.Taligh(Payments.RadifSanadDaryaftPardakhtList))
                NewFactor();
        }

        [KeyMapping(Key.E, ModifierKeys.Control)]
        public void EbtalFactorAction(object obj = null)
        {
            if (!PermissionHandler.HasPermission(EbtalPermission))
            {
                PersianRadWindow.Error("شما به این قسمت دسترسی ندارید");
                return;
            }
            // Read before the cancellation, and only a document sent before is posted again with
            // its TaxId.
            var taxSent = Factor.TaxSendStatus == true;
            if (!_service.Ebtal())
                return;
            if (taxSent)
                _service.PostFactorToSamanehMovdian(3, Factor.TaxId);
            // Without this, CloseCurrent would close whichever tab the application currently has
            // as current.
            App.CurrentTabId = _pageId;
            Messenger.Default.Send(Messages.CloseCurrent);
        }

        Permissions EbtalPermission
        {
            get
            {
                if (Factor is FactorKharid) return Permissions.EbtalFactorKharid;
                if (Factor is BargashtAzForoosh) return Permissions.EbtalFactorBargashtAzForoosh;
                if (Factor is OdatKharid) return Permissions.EbtalOdatKharid;
                if (Factor is Sefaresh) return Permissions.EbtalSefaresh;
                return Permissions.EbtalFactorForoosh;
            }
        }

        /// <summary>Replaces this tab with a new invoice of the same kind.</summary>
        void NewFactor()
        {
            // The new screen's constructor sets _instance to itself, so the scales and customer
            // display move to it.
            Messenger.Default.Send(new NavigationMessage
            {
                ViewModel = new FactorViewModel(new Asnad { SanadID = 0, NoeSanad = _noeSanad }),
                WindowMessageType = WindowMessageType.Refresh
            });
        }

        public override int CurrentTabId(int id)
        {
            // Stored for EbtalFactorAction before the base handling.
            _pageId = id;
            return base.CurrentTabId(id);
        }

        /// <summary>Shows this invoice on the customer display.</summary>
        public override void Loading()
        {
            _instance = this;
            new WindowDialogService().Show("", this);
        }

        public override void SelectingTab()
        {
            _instance = this;
            // Selecting this tab makes it the current invoice again, the same as loading does.
            new WindowDialogService().Show("", this);
        }

        public override bool Closing()
        {
            // An unnumbered invoice with rows may be suspended before its tab closes.
            if (Factor.ShomarehSanad == 0 && Factor.Radifha.Count > 0)
            {
                // Cancel keeps the tab open; Yes suspends and keeps the tab open if that fails;
                // any other answer closes without suspending.
                switch (new WindowDialogService().ShowDialog("تعلیق", new ConfirmViewModel()))
                {
                    case System.Windows.Forms.DialogResult.Cancel:
                        return false;
                    case System.Windows.Forms.DialogResult.Yes:
                        if (!_service.Taligh(Payments.RadifSanadDaryaftPardakhtList))
                            return false;
                        break;
                }
            }
            // Only the current invoice closes the customer display, so closing a background
            // invoice leaves another invoice's display in place.
            if (_instance == this)
            {
                _instance = null;
                WindowDialogService.CloseCustomerDisplayForm();
            }
            return true;
        }

        /// <summary>A receipt the Radin scale sends: its goods and amounts come onto the invoice shown.</summary>
        void OnScaleKalaSelected(Kala kala, decimal meghdar)
        {
            // Every open invoice hears each scale receipt; only the current one adds the goods.
            if (_instance == this)
                AddKala(kala, meghdar);
        }

        /// <summary>The screen is gone: the scales' receipts no longer come to it.</summary>
        public override void Disposing()
        {
            // Unsubscribing lets the scale singletons stop holding this screen.
            RadinScaleSingelton.GetInstance.KalaSelected -= OnScaleKalaSelected;
            RadinScaleMKII.GetInstance.KalaSelected -= OnScaleKalaSelected;
        }
    }
}
