/*
 * Main window view model that holds the app's top-level state. The constructor reads the license
 * level and application type into display text and selects the active fiscal period. It builds the
 * content area and its tabs, starts an update check and, for application types 5, 6 and 8, hooks a
 * native caller ID device. Incoming calls arrive on CIDR_Event and are added to ReceivedCalls,
 * where the user can open an invoice, create a counterpart or delete them. The selected fiscal
 * period is saved to the user settings and broadcast through the static DoreMaliSelected event.
 * Quick-access items are bound to Alt+digit shortcuts that HandleThis resolves, and closing the
 * window asks for confirmation, may offer a backup and shuts down the scales.
 */
using Arvin.Model;
using Forooshgah.Common;
using Forooshgah.CustomControl;
using Forooshgah.Helper;
using Forooshgah.Log.Logger;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.BaseTable;
using Forooshgah.ViewModel.Dialog;
using Forooshgah.ViewModel.KharidForoosh;
using Forooshgah.Converter;
using GalaSoft.MvvmLight.Messaging;
using Mercury.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Forooshgah.ViewModel.Setting;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using static Forooshgah.ViewModel.MainWindowViewModel.TabChangeEventClass;

namespace Forooshgah.ViewModel
{
    class MainWindowViewModel : ViewModel
    {
        /// <summary>
        /// Static handle to the most recently constructed instance. It is assigned near the end of
        /// the constructor, so it stays null until the update check and the fiscal period setup
        /// have finished.
        /// </summary>
        public static MainWindowViewModel inc;
        /// <summary>
        /// Raised from the SelectedDorehMali setter after the new period has been saved, so that
        /// other view models can reload period-bound data. It is not raised by UpdateDorehMaliJari,
        /// which writes the backing field directly.
        /// </summary>
        public static event Action<DorehMali> DoreMaliSelected;

        public override bool HasPermission
        {
            // All can access MainViewModel and MainMenu Items even if they don't have permission for specific views to open its specific views
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Live list of calls shown in the calls popup. CIDR_Event adds to it, and
        /// DeleteCallAction, NewFactorAction and NewTarafHesabAction remove or edit its entries.
        /// Each of them recomputes HasCall from its count.
        /// </summary>
        private ObservableCollection<ReceivedCall> receivedCalls = new ObservableCollection<ReceivedCall>();
        public ObservableCollection<ReceivedCall> ReceivedCalls
        {
            get
            {
                return receivedCalls;
            }
            set
            {
                Set(() => ReceivedCalls, ref receivedCalls, value);
            }
        }

        /// <summary>
        /// Exposed for binding. Nothing in this class adds to this collection.
        /// </summary>
        private ObservableCollection<ReceivedCall> callsHistory = new ObservableCollection<ReceivedCall>();
        public ObservableCollection<ReceivedCall> CallsHistory
        {
            get
            {
                return callsHistory;
            }
            set
            {
                Set(() => CallsHistory, ref callsHistory, value);
            }
        }

        private string appVersion;

        public string CurrentDate
        {
            // Computed on every read, so it only changes on screen when a property-changed
            // notification for it is raised elsewhere.
            get { return PersianDateUtil.GetPersianDate(DateTime.Now, true); }
        }
        private string appLevel;

        public string AppVersion
        {
            get
            {
                return appVersion;
            }
            set
            {
                appVersion = value;
                RaisePropertyChanged(() => AppVersion);

            }
        }
        public string AppLevel
        {
            get
            {
                return appLevel;
            }
            set
            {
                appLevel = value;
                // The notification names the field through the lambda, not the property.
                RaisePropertyChanged(() => appLevel);

            }
        }
        private string appType;

        public string AppType
        {
            get
            {
                return appType;
            }
            set
            {
                appType = value;
                RaisePropertyChanged(() => appType);

            }
        }
        private bool showSlide;
        private bool showCalls;
        private bool hasCall;
        public bool ShowSlide
        {
            get
            {
                return showSlide;
            }
            set
            {
                Set(() => ShowSlide, ref showSlide, value);

            }
        }
        public bool ShowCallsPopup
        {
            get
            {
                // Uses the same three type codes as the constructor, which registers the caller ID
                // callback only for these types. The popup and the device hook are therefore tied
                // to each other.
                return App.AppType == "5" || App.AppType == "6" || App.AppType == "8";
            }
        }
        public bool ShowCalls
        {
            get
            {
                return showCalls;
            }
            set
            {

                Set(() => ShowCalls, ref showCalls, value);

            }
        }
        public bool HasCall
        {
            get
            {
                return hasCall;
            }
            set
            {

                Set(() => HasCall, ref hasCall, value);

            }
        }

        public MainWindowViewModel()
        {
            // Shows the assembly version in full four-part form, for example 1.2.3.4.
            AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Reads the "level" value from the license JSON, replaces any double quotes with
            // spaces and trims the result. A level outside the three cases leaves AppLevel null.
            var level = JObject.Parse(App.LicenseState)["level"].ToString().Replace('\"', ' ').Trim();
            switch (level)
            {
                case "Advance":
                    AppLevel = "پیشرفته";
                    break;
                case "Medium":
                    AppLevel = "متوسط";
                    break;
                case "Simple":
                    AppLevel = "پایه";
                    break;
                default:
                    break;
            }

            // Maps the application type code to a display suffix. Code 1 gives an empty suffix,
            // and an unknown code leaves AppType null.
            switch (App.AppType)
            {
                case "1":
                    AppType = "";
                    break;
                case "2":
                    AppType = " اختصاصی لوازم التحریر ";
                    break;
                case "3":
                    AppType = " اختصاصی سوپرمارکت";
                    break;
                case "4":
                    AppType = " اختصاصی پوشاک";
                    break;
                case "5":
                    AppType = " اختصاصی کافه و رستوران";
                    break;
                case "6":
                    AppType = " اختصاصی سداد";
                    break;
                case "7":
                    AppType = "آزمایشی";
                    break;
                case "8":
                    AppType = "نیلوا پک";
                    break;
                default:
                    break;
            }
            // Picks the first active fiscal period and saves it as the user's current period
            // before any bindings read SelectedDorehMali.
            UpdateDorehMaliJari();

            // When another view reports that the period list has changed, the list and the
            // selection are reset to null before being reassigned. The MVVM Set call only notifies
            // on a real change, so this forces the bindings to refresh even when the same values
            // come back.
            Messenger.Default.Register<Messages>(this, (message) =>
            {
                if (Messages.UpdateDorehMaliList == message)
                {
                    // force binding to be updated
                    DorehMaliList = null;
                    DorehMaliList = ForooshgahContext.DorehMali.ToList();
                    // Force selecteditem to be null so we trigger the change even though same value is assigned
                    SelectedDorehMali = null;
                    UpdateDorehMaliJari();
                }
            });

            OpenHelpChmCommand = new FrooshgahRelayCommand(OpenHelpChmAction);
            OpenHelpMovieCommand = new FrooshgahRelayCommand(OpenHelpMovieAction);

            CallsCommand = new FrooshgahRelayCommand(CallsAction);
            NewTarafHesabCommand = new FrooshgahRelayCommand(NewTarafHesabAction);
            NewFactorCommand = new FrooshgahRelayCommand(NewFactorAction);
            DeleteCallCommand= new FrooshgahRelayCommand(DeleteCallAction);
            NotificationCommand = new FrooshgahRelayCommand(NotificationAction);

            DorehMaliList = ForooshgahContext.DorehMali.ToList();
            // ContentTabItems shares the collection instance owned by MainViewModel, so tabs
            // opened through navigation messages appear in it. NewFactorAction depends on this to
            // detect a new invoice tab.
            ContentWindow = new MainViewModel();
            ContentTabItems = ContentWindow.ContentTabItems;
            Header = "";
            WindowClosingCommand = new FrooshgahRelayCommand<CancelEventArgs>(ApplicationClosingAction);

            UpdateSoftwareViewModel updateSoftwareViewModel = new UpdateSoftwareViewModel();
            // Both branches run the update check. Only the first argument differs, and it depends
            // on whether an optional update is flagged as mandatory.
            if (App.OptionalUpdateMustInstall)
            {
                updateSoftwareViewModel.Update(false, true);

            }
            else
                updateSoftwareViewModel.Update(true, true);

            inc = this;
            HasCall = false;
            if (App.AppType == "5" || App.AppType == "6" || App.AppType == "8")
            {
                string status;
                int comportCIDR;
                // On failure this only shows an error. The callback is still registered below.
                if (CIDR.CIDR_GetInfo(out status, out comportCIDR) == false)
                {
                    PersianRadWindow.Error(@"Failed to load DLL!");
                }

                // The delegate is kept in a static field so the native library's pointer to it
                // stays valid. The garbage collector would otherwise be free to collect a delegate
                // that only native code references.
                callback_pin = new CIDR.Callback(CIDR_Event);
                GC.KeepAlive(callback_pin);
                CIDR.CIDR_RegisterEvent(callback_pin, 5);
            }



        }
        /// <summary>
        /// Removes the call passed from the popup row and hides the call indicator once the list is
        /// empty.
        /// </summary>
        private void DeleteCallAction(object obj)
        {
            ReceivedCalls.Remove((ReceivedCall)obj);
            HasCall = ReceivedCalls.Count() > 0;
        }
        private void NewFactorAction(object obj)
        {

            // The command parameter must be a ReceivedCall, because the cast throws for any other
            // type.
            var call = (ReceivedCall)obj;
            var callerID = call.Phone;
            // Drops the first two characters when the number starts with 98 or has more than eight
            // characters, so that it can be matched against stored phone numbers by substring.
            if (callerID.StartsWith("98") || callerID.Count() > 8)
            {
                callerID = callerID.Substring(2); //remove 98
            };
            // The customer is the first counterpart whose landline or mobile number contains the
            // trimmed caller ID. With no match the invoice opens without a customer.
            var tarafHesabList = ForooshgahContext.TarafHesabBirooni.Where(t => t.Telephone.Contains(callerID) || t.TelephoneHamrah.Contains(callerID)).ToList();
            TarafHesabBirooni customer;
            if (tarafHesabList.Count() > 0)
                customer = tarafHesabList[0];
            else
                customer = null;
            var lastTabId = 0;

            // The first lookup gives null when no FactorViewModel tab is open yet. The second
            // expects one to be open by then, since Find returns null otherwise. A different TabId
            // afterwards means a new invoice tab was opened, and only then is the call taken off
            // the list.
            var theId = ContentTabItems.ToList().Find(item2 => item2.Content.GetType() == typeof(FactorViewModel))?.TabId;
            Messenger.Default.Send(
           new NavigationMessage()
           {
               ViewModel = new FactorViewModel(new Asnad() { SanadID = 0, NoeSanad = NoeSanad.Forosh }, 0, true, false, customer),
               WindowMessageType = WindowMessageType.New,
               WindowTitle = "فاکتور فروش جدید"
           });
            // The call is removed only when the tab id differs. A null before and a number after
            // also count as different, so the first invoice tab always removes the call.
            lastTabId = ContentTabItems.ToList().Find(item2 => item2.Content.GetType() == typeof(FactorViewModel)).TabId;
            if (theId != lastTabId)
            {
                ReceivedCalls.Remove(call);
                HasCall = ReceivedCalls.Count() > 0;
            }

        }
        /// <summary>
        /// Opens the counterpart dialog prefilled with the caller's number. Only when the user
        /// confirms with OK are the matching calls relabelled with the new name.
        /// </summary>
        private void NewTarafHesabAction(object obj)
        {
            var call = (ReceivedCall)obj;
            var callerID = ((ReceivedCall)obj).Phone;
            // Open TarafHesabViewModel with NoeHesabTafsili.Moshtari
            TarafHesabViewModel dialogViewModel = new TarafHesabViewModel(0, callerID)
            {
                IsDialog = true,


            };
            WindowDialogService windowService = new WindowDialogService();
            var result = windowService.ShowDialog(dialogViewModel.Title, dialogViewModel, true, true, true, ResizeMode.CanResizeWithGrip, WindowState.Normal);

            if (result != System.Windows.Forms.DialogResult.OK)
                return;
            // A natural person's name is built from the first and last name. Any other counterpart
            // uses Nam only.
            var name = dialogViewModel.CurrentItem is ShakhsHaghighi ? ((ShakhsHaghighi)dialogViewModel.CurrentItem).Nam + " " + ((ShakhsHaghighi)dialogViewModel.CurrentItem).NamKhanevadegi : ((TarafHesab)dialogViewModel.CurrentItem).Nam;
            // Every call whose phone contains this call's phone is updated, not just the clicked
            // row. Their add-counterpart button is hidden because a counterpart now exists.
            var calls = ReceivedCalls.Where(r => r.Phone.Contains(call.Phone)).ToList();
            foreach (var item in calls)
            {
                var index = ReceivedCalls.IndexOf(item);
                if (item != null)
                {
                    // Names longer than ten characters are cut. For example, a 14-character name
                    // becomes "... " followed by its first 10 characters.
                    ReceivedCalls[index].Name = name.Length > 10 ? "... " + name.Substring(0, 10) : name;
                    ReceivedCalls[index].AddTarafHesabBtnVisibility = false;
                }
            }
            // Refreshes the collection view so the popup re-reads the edited rows. The popup is
            // then opened again.
            CollectionViewSource.GetDefaultView(ReceivedCalls).Refresh();
            ShowCalls = true;

        }
        void CIDR_Event(int line, string msg)
        {
            if (line == 0)
                return;

            string first = msg.Substring(0, 1);
            switch (first)
            {
                case "Q":
                    PersianRadWindow.Error("ارتباط دستگاه کالر آیدی قطع است!");

                    break;
                case "X":
                    PersianRadWindow.Error("خط " + line + " قطع است!");
                    break;
                case "C":
                    // For a C message, the caller number runs from index 1 up to the first comma,
                    // and the time follows the comma. For example, "C12345,..." yields "12345". A
                    // message without a comma makes IndexOf return -1, and then Substring throws.
                    var p = msg.IndexOf(",");
                    var callerID = msg.Substring(1, p - 1);
                    // The collection is bound to the UI, so the call is added through the
                    // application dispatcher rather than on the thread that runs the callback.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {

                        var request = new ReceivedCall();
                        request.Phone = callerID;

                        // A new call on a line closes that line's previous open call, so at most
                        // one call per line is open at a time.
                        var calls = ReceivedCalls.Where(r => r.Line == line && r.IsClosed == false).FirstOrDefault();
                        var index = ReceivedCalls.IndexOf(calls);
                        if (calls != null)
                        {
                            ReceivedCalls[index].IsClosed = true;
                        }
                        CollectionViewSource.GetDefaultView(ReceivedCalls).Refresh();
                        // Applies the same 98/length trimming as NewFactorAction before the
                        // counterpart lookup. request.Phone keeps the untrimmed number.
                        if (callerID.StartsWith("98") || callerID.Count() > 8)
                        {
                            callerID = callerID.Substring(2); //remove 98
                        };
                        var tarafHesabList = ForooshgahContext.TarafHesabBirooni.Where(t => t.Telephone.Contains(callerID) || t.TelephoneHamrah.Contains(callerID)).ToList();
                        var value = tarafHesabList.Count() != 0 ? tarafHesabList[0] is ShakhsHaghighi ? ((TarafHesab)tarafHesabList[0]).Nam + " " + ((TarafHesab)tarafHesabList[0]).NamKhanevadegi : ((TarafHesab)tarafHesabList[0]).Nam : "";
                        request.Name = value;
                        // The add-counterpart button is shown only when no counterpart matched.
                        request.AddTarafHesabBtnVisibility = tarafHesabList.Count == 0;
                        request.Line = line;
                        request.IsClosed = false;
                        var time = msg.Substring(p + 1);
                        // Only an eight-character time field that is not all zeros is reformatted
                        // into a date string. Any other value is shown as "unknown".
                        if (time.Length == 8 && !time.Contains("00000000"))
                        {
                            var second = time.Substring(0, 2);
                            var minute = time.Substring(2, 2);
                            var hour = time.Substring(4, 2);
                            var day = time.Substring(6, 2);
                            DateTime now = DateTime.Now;
                            now = new DateTime(now.Year, int.Parse(second), int.Parse(minute), int.Parse(hour), int.Parse(day), 0);
                            time = now.ToString("yyyy/MM/dd hh:mm");
                        }
                        else
                        {
                            time = "unknown";
                        }
                        request.DateTime = time;
                        this.ReceivedCalls.Add(request);
                        HasCall = ReceivedCalls.Count() > 0;
                        // Every incoming call opens the calls popup.
                        ShowCalls = true;


                    }));
                    break;

            }

        }

        private MainViewModel _content;
        private ObservableCollection<CloseableTabItem> _contenTabItems;
        private string _header;
        private static CIDR.Callback callback_pin;
        List<DorehMali> _dorehMaliList;


        DorehMali _selectedDorehMali;


        /// <summary>
        /// Static event hub that lets other view models learn which tab became active without a
        /// reference to this window. SelectingItem raises it.
        /// </summary>
        public class TabChangeEventClass
        {
            public static event EventHandler<TabChangeArg> tabChangeEvent;
            public static void TabChanged(object sender, ViewModel currentModel)
            {
                // The null check is repeated in OnTabChange, so an event with no subscribers does
                // nothing.
                if (tabChangeEvent != null)
                {
                    OnTabChange(sender, new TabChangeArg(currentModel));
                }
            }

            static void OnTabChange(object sender, TabChangeArg e)
            {
                if (tabChangeEvent != null)
                {
                    tabChangeEvent(sender, e);
                }
            }
        }

        public class TabChangeArg : EventArgs
        {
            public ViewModel Tab { get; private set; }

            /// <summary>
            /// The private parameterless constructor forces every instance to carry a tab view
            /// model.
            /// </summary>
            private TabChangeArg() { }

            public TabChangeArg(ViewModel tab)
            {
                this.Tab = tab;
            }
        }
        public MainViewModel ContentWindow
        {
            get { return _content; }
            set
            {
                Set(() => ContentWindow, ref _content, value);
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification.
        /// </summary>
        public int CurrentTabIndex { get; set; }
        public ObservableCollection<CloseableTabItem> ContentTabItems
        {
            get { return _contenTabItems; }
            set
            {
                if (_contenTabItems == value)
                {
                    return;
                }

                Set(() => ContentTabItems, ref _contenTabItems, value);
            }
        }

        /// <summary>
        /// Navigates the content area to the clicked item's view and closes the quick-access popup.
        /// </summary>
        public void QuickMenuItemClicked(QuickMenuItem p)
        {
            _content.NavigateTo(p.ViewId);
            IsQuickAccessOpen = false;
        }

        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                // A null or empty value gives the base title alone. Any other value is appended in
                // square brackets, for example "<base title> [Invoice]".
                if (string.IsNullOrEmpty(value))
                {
                    _header = "نرم افزار فروشگاهی آرتان";
                }
                else
                {
                    _header = "نرم افزار فروشگاهی آرتان" + " [" + value + "]";
                }
                RaisePropertyChanged("Header");
            }
        }

        public List<DorehMali> DorehMaliList
        {
            get { return _dorehMaliList; }
            set
            {

                Set(() => DorehMaliList, ref _dorehMaliList, value);
            }
        }

        public DorehMali SelectedDorehMali
        {
            get
            {
                return _selectedDorehMali;
            }
            // Setting a period saves its ID as the user's current fiscal period and flushes the
            // session, then raises DoreMaliSelected. Null only clears the selection and skips both
            // steps.
            set
            {
                Set(() => SelectedDorehMali, ref _selectedDorehMali, value);

                if (value == null)
                    return;

                using (var session = new SessionHandler())
                {
                    var settings = ForooshgahContext.DorehMaliUserSettings;
                    settings.DorehMaliJari = value.ID;
                    session.Session.SaveUserSettings(settings, ForooshgahContext.LoggedInSandooghdar.User);
                    session.Session.Flush();

                }

                if (_selectedDorehMali != null && DoreMaliSelected != null)
                {
                    DoreMaliSelected(_selectedDorehMali);
                }

            }
        }

        public FrooshgahRelayCommand<CancelEventArgs> WindowClosingCommand { get; set; }

        public FrooshgahRelayCommand OpenHelpChmCommand { get; set; }
        public FrooshgahRelayCommand OpenHelpMovieCommand { get; set; }

        public FrooshgahRelayCommand NotificationCommand { get; set; }
        public FrooshgahRelayCommand CallsCommand { get; set; }
        public FrooshgahRelayCommand NewTarafHesabCommand { get; set; }
        public FrooshgahRelayCommand NewFactorCommand { get; set; }
        public FrooshgahRelayCommand DeleteCallCommand { get; set; }

        public Visibility ShowNotification
        {
            get
            {
                // The visibility comes from the lock converter's current state, using the
                // arguments "2|3" and 1.
                return (Visibility)LockVisibleConverter.CurrentLockVisibility("2|3", 1);
            }
        }

        private bool _hasOverlay;
        public bool HasOverlay
        {
            get
            {
                return _hasOverlay;
            }
            set
            {
                Set(() => HasOverlay, ref _hasOverlay, value);
            }
        }

        /// <summary>
        /// Reads the setting from a new session on every access, so changing it takes effect the
        /// next time QuickAccessItems is read.
        /// </summary>
        private bool ShowQuickMenuItems
        {
            get
            {
                using (var session = new SessionHandler())
                {
                    return session.Session.GetSettings<GeneralSettings>().ShowQuickMenuItems;
                }
            }
        }

        private List<QuickMenuItem> _quickAccessItems;
        /// <summary>
        /// Built lazily and cached while the setting is on, with each item added only if the user
        /// has the matching permission. The suspended-invoices item is always added. When the
        /// setting is off the cache is cleared, so turning it back on rebuilds the list with the
        /// current permissions.
        /// </summary>
        public List<QuickMenuItem> QuickAccessItems
        {
            get
            {
                if (ShowQuickMenuItems)
                {
                    if (_quickAccessItems == null)
                    {
                        _quickAccessItems = new List<QuickMenuItem>();

                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.NewFactorForoosh))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.NewFactorForoosh, Name = "فاکتور فروش" });
                        }
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.NewFactorKharid))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.NewFactorKharid, Name = "فاکتور خرید" });
                        }
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.TasviehTarafHesab))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.TasviehTarafHesab, Name = "تسویه حساب طرف حساب" });
                        }
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.SanadHesabSandooghdar))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.TasviehHesabSandooghdar, Name = "تسویه حساب صندوقدار" });
                        }
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.CheckManagement))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.CheckManagement, Name = "مدیریت چک" });
                        }
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.Kala))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.Kala, Name = "لیست کالاها" });
                        }
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.Setting))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.Setting, Name = "تنظیمات" });
                        }
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.TarafHesab))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.TarafHesab, Name = "طرف حساب" });
                        }

                        _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.FactorMoalagh, Name = "فاکتورهای معلق" });
                        if (PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.CheckhayeSarresidShodeh))
                        {
                            _quickAccessItems.Add(new QuickMenuItem() { ViewId = ViewId.CheckSarresidShodeh, Name = "چک‌های سررسید شده" });
                        }

                        // Shortcuts are numbered from 0 in the order items were added. There are
                        // at most ten items (eight permission checks, one unconditional item and
                        // one more check), so the labels run Alt+0 to Alt+9, which match the digit
                        // keys HandleThis accepts.
                        int index = 0;
                        foreach (var item in _quickAccessItems)
                            item.ShortcutKey = string.Format("Alt+{0}", index++);
                    }
                }
                else
                {
                    _quickAccessItems = null;
                }
                return _quickAccessItems;
            }
        }

        public class QuickMenuItem
        {
            public string ShortcutKey { get; set; }

            public string Name { get; set; }
            public ViewId ViewId { get; set; }


        }

        private bool _isQuickAccessOpen;
        public bool IsQuickAccessOpen
        {
            get
            {
                return _isQuickAccessOpen;
            }
            set
            {
                Set(() => IsQuickAccessOpen, ref _isQuickAccessOpen, value);
            }
        }

        /// <summary>
        /// The assembly location is a file path, so the "..\" part steps from the file name to its
        /// folder, where help.chm is expected. The topic opened is the integer value of
        /// HelpIndexing.Index followed by ".htm".
        /// </summary>
        void OpenHelpChmAction(Object obj = null)
        {
            try
            {
                var appLocation = System.IO.Path.Combine(
                Assembly.GetExecutingAssembly().Location.ToString(),
                @"..\", "help.chm"
                );
                Help.ShowHelp(null, appLocation, string.Format("{0}.htm", (int)HelpIndexing.Index));
            }
            catch (Exception ex)
            {
                PersianRadWindow.Error("مشکلی در باز کردن فایل راهنما بوجود آمد");
            }
        }

        /// <summary>
        /// Opens the help video dialog for the view currently shown in the content area. Any
        /// failure is reduced to an error message.
        /// </summary>
        void OpenHelpMovieAction(Object obj = null)
        {
            try
            {
                VideoPlayerViewModel viewModel = new VideoPlayerViewModel(ContentWindow.CurrentViewId);
                var service = new WindowDialogService();
                service.ShowDialog("فیلم", viewModel, true, false, true, ResizeMode.NoResize, WindowState.Maximized);
            }
            catch (Exception ex)
            {
                PersianRadWindow.Error("مشکلی در باز کردن ویدیوهای راهنما بوجود آمد");
            }
        }

        /// <summary>
        /// Handler for the window's Closing event. Declining the confirmation sets e.Cancel, which
        /// keeps the window open. Accepting logs the choice, optionally offers a backup, and then
        /// releases the scale hardware.
        /// </summary>
        async void ApplicationClosingAction(CancelEventArgs e)
        {
            if (PersianRadWindow.Confirm("آیا از برنامه خارج می شوید؟"))
            {
                GeneralSettings setting;
                using (var session = new SessionHandler())
                {
                    setting = session.Session.GetSettings<GeneralSettings>();
                }
                // A backup is offered only when the setting asks for it, the user has backup
                // permission, and the database connection is a server connection.
                if (setting.ShowBackupMessage && PermissionHandler.HasPermission(global::Forooshgah.Helper.Permissions.BackupRestore))
                {
                    if (DatabaseHelper.IsServerConnection())
                    {
                        if (PersianRadWindow.Confirm("آیا نسخه پشتیبان تهیه شود؟"))
                        {
                            BackupRestoreViewModel viewModel = new BackupRestoreViewModel();
                            viewModel.BackupAction(false);
                        }
                    }
                }
                LogManager.Instance.ForooshgahLog(
                                   new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_MainWindowsViewModel), MethodBase.GetCurrentMethod().Name, "User Accepted Close The Application."));
                if (App.MahakScale != null)
                {
                    // Each scale is disposed, its connection closed and its slot set to null.
                    // Empty slots are skipped, and the container is disposed last.
                    for (int i = 0; i < App.MahakScale.mahakScales.Length; i++)
                    {
                        if (App.MahakScale.mahakScales[i] != null)
                        {
                            App.MahakScale.mahakScales[i].Dispose();
                            App.MahakScale.mahakScales[i].CloseConnection();
                            App.MahakScale.mahakScales[i] = null;
                        }
                    }
                    App.MahakScale.Dispose();
                }
                Common.RadinScaleSingelton.GetInstance.Disconnect();
            }
            else
            {
                e.Cancel = true;
                LogManager.Instance.ForooshgahLog(
                               new LogData(LogEnumManger.Instance.InformationLogIDCreator(LogInfoID.ID_MainWindowsViewModel), MethodBase.GetCurrentMethod().Name, "User Canceled Close The Application."));
            }
        }

        /// <summary>
        /// Toggles the calls popup.
        /// </summary>
        void CallsAction(Object obj = null)
        {
            if (ShowCalls == false)
                ShowCalls = true;
            else
                ShowCalls = false;

        }

        /// <summary>
        /// Toggles the notification slide panel.
        /// </summary>
        void NotificationAction(Object obj = null)
        {


            if (ShowSlide == false)
            {
                ShowSlide = true;
            }
            else
                ShowSlide = false;

        }

        /// <summary>
        /// Called when a tab is closed. Once no tabs remain, it opens a replacement view so the
        /// content area is never left empty. Exceptions are swallowed, so a failure here leaves the
        /// area blank without an error.
        /// </summary>
        public void MainTabClose()
        {
            try
            {
                if (ContentTabItems.Count <= 0)
                {
                    // In branch mode with no current branch (ShobehJari of -1), the sales invoice
                    // list is opened instead of a new document.
                    if (ConfigHelper.GetShobeh() && App.ShobehJari == -1)
                    {
                        Messenger.Default.Send(
                        new NavigationMessage()
                        {
                            ViewModel = new FactorListViewModel(new List<NoeSanad>() { NoeSanad.Forosh }, new List<FactorListViewModel.FactorState> { FactorListViewModel.FactorState.TasviehShodeh, FactorListViewModel.FactorState.TasviehNaShodeh }),
                            WindowMessageType = WindowMessageType.Refresh,
                            WindowTitle = "لیست فاکتورهای فروش"
                        });
                    }
                    else
                    {
                        ViewId viewId = ViewId.NewFactorForoosh;

                        using (var session = new SessionHandler())
                        {
                            // The default view comes from the general settings and is parsed
                            // case-insensitively into a ViewId.
                            Enum.TryParse(session.Session.GetSettings<GeneralSettings>().DefaultMenu, true, out viewId);
                        }

                        // Only the purchase invoice, sales invoice and order views open a tab. Any
                        // other default view opens nothing.
                        switch (viewId)
                        {
                            case ViewId.NewFactorKharid:
                                Messenger.Default.Send(
                         new NavigationMessage()
                         {
                             ViewModel = new FactorViewModel(new Asnad() { SanadID = 0, NoeSanad = NoeSanad.Kharid }, 0, true, false, null),
                             WindowMessageType = WindowMessageType.New,
                             WindowTitle = "فاکتور خرید جدید"
                         });
                                break;
                            case ViewId.NewFactorForoosh:
                                Messenger.Default.Send(
                         new NavigationMessage()
                         {
                             ViewModel = new FactorViewModel(new Asnad() { SanadID = 0, NoeSanad = NoeSanad.Forosh }, 0, true, false, null),
                             WindowMessageType = WindowMessageType.New,
                             WindowTitle = "فاکتور فروش جدید"
                         });
                                break;
                            case ViewId.NewSefaresh:
                                Messenger.Default.Send(
                       new NavigationMessage()
                       {
                           ViewModel = new FactorViewModel(new Asnad() { SanadID = 0, NoeSanad = NoeSanad.FactorForooshSefaresh }, 0, true, false, null),
                           WindowMessageType = WindowMessageType.New,
                           WindowTitle = "سفارش جدید"
                       });
                                break;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lets the newly selected tab's view model prepare itself before listeners of the
        /// tab-change event are told about it. selectedIndex must be a valid index into
        /// ContentTabItems.
        /// </summary>
        public void SelectingItem(int selectedIndex)
        {
            ((ViewModel)(ContentTabItems[selectedIndex].Content)).SelectingTab();
            TabChangeEventClass.TabChanged(this, (ViewModel)(ContentTabItems[selectedIndex].Content));
        }

        /// <summary>
        /// Selects the first active fiscal period and saves it as the user's current period. Then
        /// stock and totals in MainViewModel are recalculated, and the selection binding is
        /// notified. The field is set directly, so DoreMaliSelected is not raised here.
        /// </summary>
        void UpdateDorehMaliJari()
        {
            using (var session = new SessionHandler())
            {
                var settings = ForooshgahContext.DorehMaliUserSettings;
                _selectedDorehMali = ForooshgahContext.DorehMaliFaal.FirstOrDefault();
                settings.DorehMaliJari = _selectedDorehMali.ID;

                session.Session.SaveUserSettings(settings, ForooshgahContext.LoggedInSandooghdar.User);
                session.Session.Flush();

            }
            MainViewModel.UpdateMojoodiKala();
            MainViewModel.UpdateMajmoo();
            RaisePropertyChanged(() => SelectedDorehMali);
        }



        /// <summary>
        /// Handles digit keys, from either the top row or the numpad, as quick-access shortcuts.
        /// For example, Alt+2 selects the third item. It returns true only when an item was opened,
        /// so the caller can mark the key as handled.
        /// </summary>
        public bool HandleThis(System.Windows.Input.KeyEventArgs e)
        {
            int index;
            // When Alt is pressed, Key is System; then the value of SystemKey contains the original key value
            // https://msdn.microsoft.com/en-us/library/system.windows.input.keyeventargs.systemkey.aspx
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key >= Key.D0 && key <= Key.D9)
            {
                index = key - Key.D0;
            }
            else if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                index = key - Key.NumPad0;
            }
            else
            {
                return false;
            }
            // Notifying the binding makes it read the getter again, which builds or clears the
            // cached list. The bounds check below uses the field, so a disabled quick menu makes
            // the method return false.
            RaisePropertyChanged(() => QuickAccessItems);
            if (_quickAccessItems != null && index >= 0 && index < _quickAccessItems.Count)
            {
                IsQuickAccessOpen = false;
                ContentWindow.NavigateTo(_quickAccessItems[index].ViewId);
                return true;
            }
            return false;
        }
    }
}
