/*
 * Backs the editor tab for one SanadAnbar. The constructor checks permission from the document
 * type's Code and from whether an ID was given, then either loads that record or creates a new one
 * on the default Anbar, and binds its Radifha to RadifSanadKalaList. A KalaSearchViewModel passes
 * each picked Kala to GetKala, which adds or increments rows, and a PropertyChanged hook keeps the
 * search scoped to the document's current Anbar. Save confirms the document, pause only saves it,
 * and Ebtal runs after prompts; each then closes the tab through Messenger, using the PageId that
 * CurrentTabId recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Commons.Reactive;
using Forooshgah.UIModel;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using Mercury.Framework;
using Telerik.Windows.Controls;
using Forooshgah.Common;
using Forooshgah.Service;
using Forooshgah.Helper;
using Forooshgah.ViewModel.Dialog;

namespace Forooshgah.ViewModel.KharidForoosh
{
    class SanadAnbarViewModel : ViewModel
    {
        /// <summary>
        /// Assigned only in the constructor, so the permission result is fixed for the tab's
        /// lifetime.
        /// </summary>
        public override bool HasPermission { get; }

        public KalaSearchViewModel KalaSearchViewModel { get; set; }

        private PrintSettings _printSettings = null;
        /// <summary>
        /// Copied once from ForooshgahContext; the constructor uses it for ConfirmAvailable, and
        /// Closing uses it to decide whether to send ReloadMenu.
        /// </summary>
        private bool isSodoorAvvalDorehAvailable = false;
        /// <summary>
        /// True only for a loaded document in the Confirmed or Closed state; it feeds both
        /// IsReadOnly and ConfirmAvailable.
        /// </summary>
        private bool _isReadOnly;
        /// <summary>
        /// A sanadId above zero opens that stored document; zero or below starts a new one of the
        /// given type. When no type is passed, permission is granted outright and the type is taken
        /// from the loaded record.
        /// </summary>
        public SanadAnbarViewModel(int sanadId, NoeSanadAnbar noeSanadAnbar = null)
        {
            if (noeSanadAnbar is null)
                HasPermission = true;
            else
            {
                // Existing documents are checked against the ...List permissions and new ones
                // against the create permissions. Codes are lowercased before matching, and any
                // code not listed is allowed.
                if (sanadId > 0)
                {
                    switch (noeSanadAnbar.Code.ToLower())
                    {
                        case "eftetahiyehanbar":
                            HasPermission = PermissionHandler.HasPermission(Permissions.EftetahiehAnbarList);
                            break;
                        case "masraf":
                            HasPermission = PermissionHandler.HasPermission(Permissions.MasrafDakheliAnbarList);
                            break;
                        case "zayeat":
                            HasPermission = PermissionHandler.HasPermission(Permissions.ZayeatAnbarList);
                            break;
                        case "havalehenteghal":
                            HasPermission = PermissionHandler.HasPermission(Permissions.HavalehEnteghalList);
                            break;
                        case "daryaftamani":
                            HasPermission = PermissionHandler.HasPermission(Permissions.DaryaftAmaniList);
                            break;
                        default:
                            HasPermission = true;
                            break;
                    }
                }
                else
                {
                    switch (noeSanadAnbar.Code.ToLower())
                    {
                        case "eftetahiyehanbar":
                            HasPermission = PermissionHandler.HasPermission(Permissions.EftetahiehAnbar);
                            break;
                        case "masraf":
                            HasPermission = PermissionHandler.HasPermission(Permissions.MasrafDakheliAnbar);
                            break;
                        case "zayeat":
                            HasPermission = PermissionHandler.HasPermission(Permissions.ZayeatAnbar);
                            break;
                        case "havalehenteghal":
                            HasPermission = PermissionHandler.HasPermission(Permissions.HavalehEnteghal);
                            break;
                        case "daryaftamani":
                            HasPermission = PermissionHandler.HasPermission(Permissions.DaryaftAmani);
                            break;
                        default:
                            HasPermission = true;
                            break;
                    }
                }
            }
            isSodoorAvvalDorehAvailable = ForooshgahContext.SodoorAvvalDorehAvailable;
            SanadAnbar sanadAnbar;
            if (sanadId > 0)
            {
                // Single throws unless exactly one SanadAnbar has this ID, so a stale or
                // duplicated ID stops construction here.
                sanadAnbar = ForooshgahContext.SanadAnbar.Single(anbar => anbar.ID == sanadId);

                _isReadOnly = sanadAnbar.State == EntityState.Confirmed || sanadAnbar.State == EntityState.Closed;

                // Filling the type from the record lets the later ID check and Code switches work
                // when the caller passed null.
                if (noeSanadAnbar is null)
                    noeSanadAnbar = sanadAnbar.NoeSanadAnbar;

                Factor = sanadAnbar;
            }
            else
            {
                _isReadOnly = false;


                // A new document gets AfterCreation first, then its type. NoeSanad is always
                // HavalehAnbar here, whatever NoeSanadAnbar was passed.
                sanadAnbar = new SanadAnbar();
                sanadAnbar.AfterCreation();
                sanadAnbar.NoeSanadAnbar = noeSanadAnbar;
                sanadAnbar.NoeSanad = NoeSanad.HavalehAnbar;
                Factor = sanadAnbar;
                // This Anbar is set before the PropertyChanged handler is attached.
                // Sanad_PropertyChanged uses KalaSearchViewModel, which is still null at this
                // point.
                Factor.Anbar = PublicFunctions.GetDefaultAnbar();
            }
            this.SetOnvanSanad(sanadAnbar.NoeSanadAnbar.Onvan);
            // Subscribing only after setup means the initial Anbar assignment does not reach the
            // handler. The search is scoped directly through AnbarID below instead.
            this.Factor.PropertyChanged += Sanad_PropertyChanged;

            // Factor must already be set, because FillForm reads _factor to build
            // RadifSanadKalaList.
            FillForm();

            using (var sessionHandler = new SessionHandler())
            {
                _printSettings =
                    sessionHandler.Session.GetUserSettings<PrintSettings>();
            }

            PauseCommand = new FrooshgahRelayCommand(TalighSanadAnbarAction);

            EbtalCommand =
                new FrooshgahRelayCommand(EbtalSanadAnbarAction);

            SaveCommand =
                new FrooshgahRelayCommand(SaveSanadAnbarAction);

            TabdilBeFactorCommand =
                new FrooshgahRelayCommand(TabdilBeFactorAction);

            DeleteFactorCommand =
                new FrooshgahRelayCommand<RadifSanadKala>(DeleteFactorSanadAnbar);
            // AnbarID.Value requires the document to have an Anbar. The search offers only Kala
            // whose Faal is true.
            this.KalaSearchViewModel =
                new KalaSearchViewModel(ActiveViewModel.SanadAnbar, Factor.AnbarID.Value, item => item.Faal == true, false);

            this.KalaSearchViewModel.KalaSelected += GetKala;
            // noeSanadAnbar is non-null here in both branches, because it was passed in or filled
            // from the loaded record.
            if (noeSanadAnbar.ID == 8)
            {
                TabdilBeFactorVisibility = true;
            }
            else
            {
                TabdilBeFactorVisibility = false;
            }

            SetSharhVazeiatSanad();
            this.ConfigHelp(sanadAnbar.NoeSanadAnbar.Code);


            // Computed once. It needs an editable document and CanEdit; for the eftetahiyehanbar
            // code it also needs the period flag. For example, a new eftetahiyehanbar document
            // with the flag false gets false, so SaveSanadAnbarAction returns immediately.
            ConfirmAvailable = (isSodoorAvvalDorehAvailable || sanadAnbar.NoeSanadAnbar.Code.ToLower() != "eftetahiyehanbar") && !_isReadOnly && CanEdit;
        }

        public bool ConfirmAvailable { get; set; }

        public override void SelectingTab()
        {
            this.KalaSearchViewModel.SelectingTab();
        }

        public FrooshgahRelayCommand TabdilBeFactorCommand { get; set; }

        private void TabdilBeFactorAction(object obj)
        {

        }
        /// <summary>
        /// Only a change to Anbar matters: the search is rescoped to the new AnbarID so it lists
        /// Kala for that Anbar.
        /// </summary>
        void Sanad_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Anbar")
            {
                this.KalaSearchViewModel.SetAnbarId(Factor.AnbarID.Value);
            }

        }

        /// <summary>
        /// Only three codes set HelpIndexing.Index; any other code leaves the previous global value
        /// in place.
        /// </summary>
        void ConfigHelp(string type)
        {
            switch (type.ToLower())
            {
                case "eftetahiyehanbar":
                    {
                        Forooshgah.Common.HelpIndexing.Index = HelpIndedx.EftetaheAnbar;
                        break;
                    }
                case "masraf":
                    {
                        Forooshgah.Common.HelpIndexing.Index = HelpIndedx.MasrafDakheli;
                        break;
                    }
                case "zayeat":
                    {
                        Forooshgah.Common.HelpIndexing.Index = HelpIndedx.Zayeat;
                        break;
                    }
            }
        }

        public override void Disposing()
        {
            this.KalaSearchViewModel.Disposing();
        }

        /// <summary>
        /// ID 0 means the document has never been stored. For a stored one, the New and Confirmed
        /// states each get their own text, and any other state leaves SharhVazeiatSanad as it was,
        /// which is null on first call.
        /// </summary>
        void SetSharhVazeiatSanad()
        {
            if (_factor.ID == 0)
            {
                SharhVazeiatSanad = "سند " + this.Factor.NoeSanadAnbar.Onvan + " ثبت نشده";
            }
            else
            {
                switch (this._factor.State)
                {
                    case EntityState.New:
                        SharhVazeiatSanad = "سند " + this.Factor.NoeSanadAnbar.Onvan + " معلق شده";
                        break;
                    case EntityState.Confirmed:
                        SharhVazeiatSanad = "سند " + this.Factor.NoeSanadAnbar.Onvan + " ثبت شده";
                        break;
                }
            }
        }

        string onvanWaterMark;
        public string OnvanWaterMark
        {
            get { return onvanWaterMark; }
            set
            {
                Set(ref onvanWaterMark, value, "OnvanWaterMark");
            }
        }

        /// <summary>
        /// The watermark is the fixed prefix followed by the type's Onvan.
        /// </summary>
        public void SetOnvanSanad(string onvanSanad)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("سند ");
            sb.Append(onvanSanad);
            OnvanWaterMark = sb.ToString();
        }

        void ClosedConfirmResult(object sender, WindowClosedEventArgs windowClosedEventArgs)
        {
            if (windowClosedEventArgs.DialogResult.GetValueOrDefault())
                Factor.Save();
        }

        #region Properties
        public bool IsChandAnbareh
        {
            get
            {
                return ConfigHelper.GetChandAnbareh();
            }
        }
        /// <summary>
        /// True only when multi-Anbar mode is on and the type's lowercased Code is havalehenteghal;
        /// AnbarAvalLabel switches its text on this.
        /// </summary>
        public bool IsHavalehEnteghal
        {
            get
            {
                return ConfigHelper.GetChandAnbareh() && Factor.NoeSanadAnbar.Code.ToLower() == "havalehenteghal";
            }
        }

        public string AnbarAvalLabel
        {
            get
            {
                if (IsHavalehEnteghal)
                    return "از انبار";
                else
                    return "انبار";
            }
        }

        /// <summary>
        /// Calls GetAllowedAnbars again on every read rather than holding a list.
        /// </summary>
        public List<Anbar> AnbarList
        {
            get
            {
                return PublicFunctions.GetAllowedAnbars();
            }
        }

        /// <summary>
        /// Every existing row whose Kala has the same ID gets Meghdar increased by one. Only when
        /// none matches is a new row with Meghdar 1 added. For example, picking Kala 5 twice gives
        /// one row with Meghdar 2. Each row's Kala must be non-null for the ID comparison.
        /// </summary>
        void GetKala(Kala kala)
        {
            if (kala == null) return;
            bool exists = false;
            foreach (RadifSanadKala radif in Factor.Radifha.Where(radif => radif.Kala.ID == kala.ID))
            {
                radif.Meghdar++;
                exists = true;
                Log.Logger.LogManager.Instance.ForooshgahLog(new Log.Logger.LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_FactorViewModel), "add kala: " + kala + " with meghdar: " + radif.Meghdar.ToString()));
            }

            if (!exists)
            {
                var newRadif = new RadifSanadKala { Kala = kala, Meghdar = 1 };
                Factor.Radifha.Add(newRadif);
                Log.Logger.LogManager.Instance.ForooshgahLog(new Log.Logger.LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_FactorViewModel), "add kala : " + kala + " with meghdar : 1"));
            }
            // Raising this makes bindings re-read RadifSanadKalaList, and its getter in turn
            // raises TedadRadifha and TedadAghlam.
            RaisePropertyChanged("RadifSanadKalaList");
        }

        /// <summary>
        /// A plain field with no change notification, so bindings do not see later assignments.
        /// </summary>
        NoeSanad noeFactor;
        public NoeSanad NoeFactor
        {
            get
            {
                return noeFactor;
            }
            set
            {
                noeFactor = value;
            }
        }
        SanadAnbar _factor;

        public SanadAnbar Factor
        {
            get { return _factor; }
            set
            {
                Set(ref _factor, value, "Factor");
            }
        }
        /// <summary>
        /// Rebuilt on every read: a null Tarikh shows the current moment, otherwise the stored
        /// Tarikh, as a Persian date followed by the HH:mm:ss tt time.
        /// </summary>
        string _factorTarikhShamsi;
        public string FactorTarikhShamsi
        {
            get
            {
                if (Factor.Tarikh == null)
                    _factorTarikhShamsi = PersianDateUtil.GetPersianDate(DateTime.Now) + " " + DateTime.Now.ToString("HH:mm:ss tt");
                else
                    _factorTarikhShamsi = PersianDateUtil.GetPersianDate(Factor.Tarikh.Value) + " " + Factor.Tarikh.Value.ToString("HH:mm:ss tt");
                return _factorTarikhShamsi;
            }
        }
        private string _sharhVazeiatSanad;
        public string SharhVazeiatSanad
        {
            get { return _sharhVazeiatSanad; }
            set
            {
                Set(ref _sharhVazeiatSanad, value, "SharhVazeiatSanad");
            }
        }
        private bool _serialVisibility = false;

        public bool SerialVisibility
        {
            get { return _serialVisibility; }
            set { Set(ref _serialVisibility, value, "SerialVisibility"); }
        }

        private bool _bahayeVahedIsReadOnly;

        public bool BahayeVahedIsReadOnly
        {
            get
            {
                return _bahayeVahedIsReadOnly;
            }
            set { Set(ref _bahayeVahedIsReadOnly, value, "BahayeVahedIsReadOnly"); }
        }

        private bool _gheymatForooshVisibility = false;

        public bool GheymatForooshVisibility
        {
            get { return _gheymatForooshVisibility; }
            set { Set(ref _gheymatForooshVisibility, value, "GheymatForooshVisibility"); }
        }

        Commons.Reactive.EList<RadifSanadKala> _radifSanadKalaList;

        /// <summary>
        /// Every read raises TedadRadifha and TedadAghlam, so any re-read of the list also
        /// refreshes both counts.
        /// </summary>
        public Commons.Reactive.EList<RadifSanadKala> RadifSanadKalaList
        {
            get
            {
                RaisePropertyChanged("TedadRadifha");
                RaisePropertyChanged("TedadAghlam");
                return _radifSanadKalaList;
            }
            set
            {
                Set(ref _radifSanadKalaList, value, "RadifSanadKalaList");
            }
        }

        public FrooshgahRelayCommand<RadifSanadKala> DeleteFactorCommand { get; set; }

        /// <summary>
        /// A null argument, for example from a key binding with no parameter, removes
        /// SelectedRadifFactor instead.
        /// </summary>
        private void DeleteFactorSanadAnbar(RadifSanadKala item)
        {
            if (item == null)
            {
                Factor.Radifha.Remove(SelectedRadifFactor);

            }
            else
            {
                Factor.Radifha.Remove(item);
            }
            RaisePropertyChanged("RadifSanadKalaList");
        }

        RadifSanadKala _selectedRadifFactor;

        public RadifSanadKala SelectedRadifFactor
        {
            get
            {
                return _selectedRadifFactor;
            }
            set
            {
                Set(ref _selectedRadifFactor, value, "SelectedRadifFactor");
            }
        }

        /// <summary>
        /// Reads _radifSanadKalaList directly, so FillForm must have run with a non-null Factor
        /// first.
        /// </summary>
        public int TedadRadifha
        {
            get { return _radifSanadKalaList.Count; }
        }

        /// <summary>
        /// Adds Meghdar across rows; for rows with 2 and 3.5 the result is 5.5.
        /// </summary>
        public decimal TedadAghlam
        {
            get { return _radifSanadKalaList.Sum(radif => radif.Meghdar); }
        }

        public FrooshgahRelayCommand SaveCommand { get; set; }

        #endregion
        /// <summary>
        /// Stops silently when ConfirmAvailable is false and with an error when there are no rows.
        /// Validate runs before IsValid and IsSemanticallyValid are read, and both must be true
        /// before Confirm.
        /// </summary>
        [KeyMapping(Key.F3, ModifierKeys.None)]
        public void SaveSanadAnbarAction(object obj)
        {
            if (!this.ConfirmAvailable)
            {
                return;
            }

            if (this.Factor.Radifha.Count == 0)
            {
                PersianRadWindow.Error("حداقل یک کالا باید در سند وجود داشته باشد");
                return;
            }

            this.Factor.Validate();

            if ((Factor.IsValid) && (Factor.IsSemanticallyValid))
            {
                this.Factor.Confirm();
                // App.CurrentTabId is set to this tab's PageId before CloseCurrent is sent, so the
                // message goes out with this tab's id current.
                App.CurrentTabId = this.PageId;
                Messenger.Default.Send(Messages.CloseCurrent);
            }
            else
            {
                PersianRadWindow.ShowErrors(this.Factor);
            }
        }

        public FrooshgahRelayCommand PauseCommand { get; set; }

        /// <summary>
        /// Uses the same validation as save but calls Save instead of Confirm, and does not check
        /// ConfirmAvailable or the row count. An empty, unconfirmed document can therefore be
        /// paused.
        /// </summary>
        [KeyMapping(Key.T, ModifierKeys.Control)]
        public void TalighSanadAnbarAction(object obj)
        {
            Factor.Validate();

            if ((Factor.IsValid) && (Factor.IsSemanticallyValid))
            {
                Factor.Save();
                PersianRadWindow.Message("سند جاری تعلیق شد");
                App.CurrentTabId = this.PageId;
                Messenger.Default.Send(Messages.CloseCurrent);
            }
            else
            {
                PersianRadWindow.ShowErrors(this.Factor);
            }
        }

        private void PrintAndRefresh()
        {
            UnitOfWork.Run(() => Factor.Confirm());
            UpdateKalaGheymat();
            Messenger.Default.Send(new NavigationMessage { ViewModel = new SanadAnbarViewModel(0, Factor.NoeSanadAnbar), WindowMessageType = WindowMessageType.Refresh });
        }
        private void UpdateKalaGheymat()
        {
            this.Factor.Validate();
            if ((Factor.IsValid) && (Factor.IsSemanticallyValid))
            {
                if (this.Factor.NoeSanad == NoeSanad.KharidDakheli)
                {
                    foreach (var radif in Factor.Radifha)
                    {
                        radif.Kala.Confirm();
                    }
                }
            }
        }
        /// <summary>
        /// Read-only when the stored state forbids edits or the user lacks CanEdit.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly || !CanEdit;
            }
        }
        /// <summary>
        /// Evaluates Factor.EbtalAvailable on every read, then also requires CanEdit.
        /// </summary>
        public bool EbtalAvailable
        {
            get
            {
                return this.Factor.EbtalAvailable() && CanEdit;
            }
        }
        private bool tabdilBeFactorVisibility;

        public bool TabdilBeFactorVisibility
        {
            get { return tabdilBeFactorVisibility; }
            set { Set(ref tabdilBeFactorVisibility, value, "TabdilBeFactorVisibility"); }
        }

        /// <summary>
        /// Rows are taken from _factor.Radifha as RadifSanadKala; a null _factor leaves the list
        /// unset.
        /// </summary>
        private void FillForm()
        {
            if (_factor != null)
            {
                this.RadifSanadKalaList = _factor.Radifha.OfType<RadifSanadKala>();
            }
        }

        public FrooshgahRelayCommand EbtalCommand { get; set; }

        /// <summary>
        /// Flow: first confirmation; EbtalAvailable is called so EbtalErrors and EbtalWarnings can
        /// be read; any error stops the action; warnings need a second confirmation;
        /// EbtalAvailable, now including CanEdit, is checked once more before Ebtal and closing.
        /// </summary>
        [KeyMapping(Key.E, ModifierKeys.Control)]
        public void EbtalSanadAnbarAction(object obj)
        {
            if (PersianRadWindow.Confirm("آیا از ابطال این سند اطمینان دارید؟"))
            {
                this.Factor.EbtalAvailable();
                if (this.Factor.EbtalErrors.Length > 0)
                {
                    PersianRadWindow.Error(this.Factor.EbtalErrors);
                }
                else
                {
                    if (this.Factor.EbtalWarnings.Length > 0 && !PersianRadWindow.Confirm(this.Factor.EbtalWarnings + Environment.NewLine + "آیا از ابطال این سند اطمینان دارید؟"))
                        return;
                    else
                    {
                        if (this.EbtalAvailable)
                        {
                            this.Factor.Ebtal();
                            PersianRadWindow.Message("عملیات ابطال سند با موفقیت انجام شد");
                            App.CurrentTabId = this.PageId;
                            Messenger.Default.Send(Messages.CloseCurrent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stays 0 until the host calls CurrentTabId, and that is the id every close action
        /// publishes.
        /// </summary>
        int PageId = 0;
        public override int CurrentTabId(int id)
        {
            this.PageId = id;
            return base.CurrentTabId(id);
        }

        /// <summary>
        /// A document with rows but ShomarehSanad 0 triggers a dialog. Cancel keeps the tab open,
        /// No closes without saving, and Yes saves and then closes; any other result also closes.
        /// </summary>
        public override bool Closing()
        {
            if (isSodoorAvvalDorehAvailable)
                Messenger.Default.Send(Messages.ReloadMenu);

            if (Factor.ShomarehSanad == 0 && this.RadifSanadKalaList.Count > 0)
            {
                var viewmodel = new ConfirmViewModel();
                WindowDialogService windowDialogService = new WindowDialogService();
                var result = windowDialogService.ShowDialog("تعلیق", viewmodel, resizeMode: System.Windows.ResizeMode.CanResizeWithGrip);
                switch (result)
                {
                    case System.Windows.Forms.DialogResult.Cancel:
                        {
                            return false;
                        }
                    case System.Windows.Forms.DialogResult.No:
                        {
                            return true;
                        }
                    case System.Windows.Forms.DialogResult.Yes:
                        {
                            Factor.Save();
                            break;
                        }
                }
            }
            return true;
        }
    }
}
