/*
 * Drives a screen for recording payment rows against a SanadTasvieh. The constructor picks the
 * NoeSanad from ShouldCreateDaryaft. In edit mode it hosts an editable PaymentListViewModel whose
 * changes refresh the overpayment properties; otherwise it shows the settlement read-only through
 * SanadTasviehViewModel. Saving builds a Daryaft or Pardakht from the settlement, copies in the
 * entered rows, validates it and confirms it inside a unit of work. It then sends UpdateChecks,
 * opens TasviehHesabViewModel for the settlement's TarafMoghabel and closes the current tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using Commons.Reactive;
using Forooshgah.Common;
using Forooshgah.Converter;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Mercury.Framework;

namespace Forooshgah.ViewModel.DaryaftPardakht
{
    internal class TasviehHesabDaryaftPardakhtViewModel : ViewModel
    {
        /// <summary>
        /// Fixed at construction; both saving and going back cast it to SanadVojooh to read
        /// TarafMoghabel.
        /// </summary>
        private readonly SanadTasvieh _currentSanadTasvieh;
        /// <summary>
        /// Only ever TasviehHesabMoshtari or TasviehHesabTamin, so the two-way branches below
        /// always take one path.
        /// </summary>
        private readonly NoeSanad _noeSanad;

        /// <summary>
        /// Tab id recorded by CurrentTabId and put back into App.CurrentTabId just before
        /// CloseCurrent is sent.
        /// </summary>
        private int pageId;
        private bool _editMode;
        private decimal _kolMablaghGhabelDaryaftPardakht;
        private string _kolMablaghGhabelDaryaftPardakhtTitle;
        private bool _ezafehVariziPardakhtShavad;

        public override bool HasPermission
        {
            get { return true; }
        }

        public FrooshgahRelayCommand BackButtonClickCommand { get; set; }

        public TasviehHesabDaryaftPardakhtViewModel(bool editMode, SanadTasvieh sanadTasvieh)
        {
            _currentSanadTasvieh = sanadTasvieh;
            // When ShouldCreateDaryaft is true, saving builds the document through Daryaft(); when
            // it is false, through Pardakht().
            _noeSanad = sanadTasvieh.ShouldCreateDaryaft ? NoeSanad.TasviehHesabMoshtari : NoeSanad.TasviehHesabTamin;
            _editMode = editMode;
            // Assigned through the property so that its setter also builds
            // KolMablaghGhabelDaryaftPardakhtTitle.
            KolMablaghGhabelDaryaftPardakht = sanadTasvieh.MablaghDastoorDaryaftPardakht;

            if (EditMode)
            {
                // Starts with an empty row list for the user to fill, and the payment kind is
                // derived from the document type.
                PaymentListViewModel = new PaymentListViewModel(new EList<RadifSanadDaryaftPardakht>(), _noeSanad.ToPaymentKind(),
                 edit: true);

                // Any property change on the list re-raises the two overpayment properties, since
                // both are computed from its rows.
                PaymentListViewModel.PropertyChanged += PaymentListViewModel_PropertyChanged;

                ((PaymentListViewModel)PaymentListViewModel).IsChekHayeNazdSandooghEnabled = !sanadTasvieh.ShouldCreateDaryaft;
            }
            else
            {
                // Read-only mode shows just this settlement, and EzafePardakhti returns 0 here
                // because the list is not a PaymentListViewModel.
                PaymentListViewModel = new SanadTasviehViewModel(new List<SanadTasvieh> { sanadTasvieh });
            }

            SaveCommand = new FrooshgahRelayCommand(SaveTasvihHesabDaryaftPardakhtAction);
            BackButtonClickCommand = new FrooshgahRelayCommand(GoBack);
        }

        private void GoBack(object obj)
        {
            // Opens a fresh TasviehHesabViewModel for the same TarafMoghabel before this view is
            // closed.
            Messenger.Default.Send(new NavigationMessage
            {
                WindowTitle = "تسویه حساب طرف حساب",
                ViewModel = new TasviehHesabViewModel(tarafHesab: ((SanadVojooh)_currentSanadTasvieh).TarafMoghabel),
                WindowMessageType = WindowMessageType.New
            });

            // Re-selects this view's own tab id, recorded in CurrentTabId, immediately before
            // CloseCurrent is broadcast.
            App.CurrentTabId = pageId;
            Messenger.Default.Send(Messages.CloseCurrent);
        }

        #region Bindings

        public bool EditMode
        {
            get { return _editMode; }
            set
            {
                Set(ref _editMode, value);
            }
        }

        public override int CurrentTabId(int id)
        {
            pageId = id;
            return base.CurrentTabId(id);
        }

        private void PaymentListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("EzafePardakhti");
            RaisePropertyChanged("EzafePardakhtiVisible");
        }

        public decimal KolMablaghGhabelDaryaftPardakht
        {
            get { return _kolMablaghGhabelDaryaftPardakht; }
            set
            {
                // Both branches build the same title text. The amount first passes through
                // UnitPriceConverter and is then formatted with "##,###", so a converted 1234567
                // shows as 1,234,567 and a converted 0 gives an empty number.
                Set(ref _kolMablaghGhabelDaryaftPardakht, value);

                if (_noeSanad == NoeSanad.TasviehHesabMoshtari)
                {
                    StringBuilder mablagh = new StringBuilder();
                    mablagh.Append("مبلغ قابل دریافت : ");
                    mablagh.Append(Convert.ToDecimal(new UnitPriceConverter().Convert(_kolMablaghGhabelDaryaftPardakht,
                        null, true, null)).ToString("##,###"));
                    mablagh.Append(" " + new UnitConverter().Convert(null, null, "ریال", null));

                    KolMablaghGhabelDaryaftPardakhtTitle = mablagh.ToString();
                }
                else if (_noeSanad == NoeSanad.TasviehHesabTamin)
                {
                    StringBuilder mablagh = new StringBuilder();
                    mablagh.Append("مبلغ قابل دریافت : ");
                    mablagh.Append(Convert.ToDecimal(new UnitPriceConverter().Convert(_kolMablaghGhabelDaryaftPardakht,
                        null, true, null)).ToString("##,###"));
                    mablagh.Append(" " + new UnitConverter().Convert(null, null, "ریال", null));

                    KolMablaghGhabelDaryaftPardakhtTitle = mablagh.ToString();
                }
            }
        }

        public string KolMablaghGhabelDaryaftPardakhtTitle
        {
            get { return _kolMablaghGhabelDaryaftPardakhtTitle; }
            set
            {
                Set(ref _kolMablaghGhabelDaryaftPardakhtTitle, value);
            }
        }

        public FrooshgahRelayCommand SaveCommand { get; set; }

        public void SaveTasvihHesabDaryaftPardakhtAction(object obj)
        {
            // For TasviehHesabTamin, rows that sum above the settlement amount are rejected before
            // anything is built, while TasviehHesabMoshtari allows the excess.
            if(EzafePardakhti > 0 && _noeSanad == NoeSanad.TasviehHesabTamin)
            {
                PersianRadWindow.Error("در تسویه حساب تامین کننده ، مبلغ  پرداختی نمی تواند بیشتر از مبلغ تسویه باشد");
                return;
            }

            // Needs edit mode, because only then is PaymentListViewModel a PaymentListViewModel
            // holding the entered rows.
            SanadDaryaftPardakht daryaft =
                CreateAndSetTasviehGheyrNaghdi(
                    ((PaymentListViewModel)PaymentListViewModel).RadifSanadDaryaftPardakhtList);

            // Validate sets the document's validity state; when it is invalid, the errors are
            // shown and nothing is saved.
            daryaft.Validate();

            if (!daryaft.IsValid)
            {
                PersianRadWindow.ShowErrors(daryaft);
                return;
            }

            try
            {
                // Confirm runs inside UnitOfWork.Run. Only ValidationException is caught here,
                // where it is shown and logged, and the view stays open.
                UnitOfWork.Run(() => daryaft.Confirm());
            }
            catch (ValidationException e)
            {
                PersianRadWindow.Error(e.Message);


                LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_TasviehHesabDaryaftPardakhtViewModel),
                    System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, e.StackTrace));

                return;
            }

            // Sent only after a successful confirm, before navigating away.
            Messenger.Default.Send(Messages.UpdateChecks);

            PersianRadWindow.SuccessfulSaveMessage();
            Messenger.Default.Send(new NavigationMessage
            {
                WindowTitle = "تسویه حساب طرف حساب",
                ViewModel = new TasviehHesabViewModel(tarafHesab: ((SanadVojooh)_currentSanadTasvieh).TarafMoghabel),
                WindowMessageType = WindowMessageType.New
            });

            App.CurrentTabId = pageId;
            Messenger.Default.Send(Messages.CloseCurrent);
        }

        public ViewModelBase PaymentListViewModel { get; set; }
        #endregion

        /// <summary>
        /// Takes the Daryaft or Pardakht produced by the settlement and stamps it with the document
        /// type and LoggedInSandooghdar as TarafAval. It then appends the given rows.
        /// </summary>
        public SanadDaryaftPardakht CreateAndSetTasviehGheyrNaghdi(
            EList<RadifSanadDaryaftPardakht> list)
        {
            SanadDaryaftPardakht sanadDaryaftPardakht = null;

            if (_noeSanad == NoeSanad.TasviehHesabMoshtari)
            {
                sanadDaryaftPardakht = _currentSanadTasvieh.Daryaft();
            }
            else if (_noeSanad == NoeSanad.TasviehHesabTamin)
            {
                sanadDaryaftPardakht = _currentSanadTasvieh.Pardakht();
            }

            sanadDaryaftPardakht.NoeSanad = _noeSanad;
            sanadDaryaftPardakht.TarafAval = ForooshgahContext.LoggedInSandooghdar;

            sanadDaryaftPardakht.Radifha.AddRange(list);

            // Only a Daryaft carries the overpayment choice, and KasrAzTalabAutomatically is
            // always turned on for it.
            if (sanadDaryaftPardakht is Daryaft)
            {
                (sanadDaryaftPardakht as Daryaft).KasrAzTalabAutomatically = true;
                (sanadDaryaftPardakht as Daryaft).EzafehVariziPardakhtShavad = EzafehVariziPardakhtShavad;
            }

            return sanadDaryaftPardakht;
        }

        /// <summary>
        /// Seeds the payment list's TotalRemain with the full amount when the view loads; nothing
        /// happens in read-only mode.
        /// </summary>
        public override void Loading()
        {
            PaymentListViewModel pViewModel = PaymentListViewModel as PaymentListViewModel;
            if (pViewModel != null)
            {
                pViewModel.TotalRemain = _kolMablaghGhabelDaryaftPardakht;
            }
        }

        /// <summary>
        /// The sum of the entered row amounts minus the settlement amount. For example, rows of 600
        /// and 500 against 1000 give 100, and the result is negative when underpaid.
        /// </summary>
        public decimal EzafePardakhti
        {
            get
            {
                PaymentListViewModel pViewModel = PaymentListViewModel as PaymentListViewModel;
                if (pViewModel != null)
                {
                    return pViewModel.RadifSanadDaryaftPardakhtList.Sum(x => x.Mablagh) - _kolMablaghGhabelDaryaftPardakht;
                }

                return 0;
            }
        }

        /// <summary>
        /// Shown only for TasviehHesabMoshtari with a positive excess, since TasviehHesabTamin
        /// blocks the excess at save instead.
        /// </summary>
        public bool EzafePardakhtiVisible
        {
            get
            {
                return EzafePardakhti > 0 && _noeSanad == NoeSanad.TasviehHesabMoshtari;
            }
        }

        /// <summary>
        /// Copied onto a Daryaft when the document is built and ignored for Pardakht.
        /// </summary>
        public bool EzafehVariziPardakhtShavad
        {
            get
            {
                return _ezafehVariziPardakhtShavad;
            }
            set
            {
                Set(ref _ezafehVariziPardakhtShavad, value);
            }
        }
    }
}
