/*
 * Builds the main window's menu and runs its tabs. The static Menu table gives each menu group its
 * entries. MenuGroups turns it into permission-checked MenuItems and caches them until a
 * ReloadMenu message arrives. The Screens table maps each ViewId to a factory that makes the
 * screen's view model. NavigateTo takes that view model and sends it inside a NavigationMessage.
 * Every NavigationMessage, from here or from any screen, lands in Open. Open checks permission,
 * then either adds a tab or replaces the selected tab's screen. Tabs close through CloseTab, which
 * asks the view model before it removes the tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Forooshgah.CustomControl;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.DaryaftPardakht;
using Forooshgah.ViewModel.Report;
using Forooshgah.ViewModel.Setting;
using GalaSoft.MvvmLight.Messaging;
using Mercury.Framework;

namespace Forooshgah.ViewModel
{
    /// <summary>
    /// The main window's content: the menu, grouped as the Permissions menu groups, and the
    /// screens' tabs. Screens open through NavigationMessage (NavigateTo sends one as every
    /// screen does); Messages.CloseCurrent closes the tab App.CurrentTabId names.
    /// </summary>
    class MainViewModel : ViewModel
    {
        /// <summary>Each menu group with its permission and its entries by ViewId.</summary>
        internal static readonly (Permissions Permission, string Text, (ViewId View, string Text)[] Items)[] Menu =
        {
            (Permissions.KharidForooshMainManu, "خرید و فروش", new[]
            {
                (ViewId.NewFactorForoosh, "فاکتور فروش جدید"), (ViewId.FactorForooshList, "لیست فاکتورهای فروش"),
                (ViewId.NewFactorKharid, "فاکتور خرید جدید"), (ViewId.FactorKharidList, "لیست فاکتورهای خرید"),
                (ViewId.NewBargashtAzForoosh, "برگشت از فروش جدید"), (ViewId.BargashtAzForooshList, "لیست برگشت از فروش"),
                (ViewId.NewOdatKharid, "مرجوعی خرید جدید"), (ViewId.OdatKharidList, "لیست مرجوعی خرید"),
                (ViewId.NewSefaresh, "سفارش جدید"), (ViewId.SefareshList, "لیست سفارش ها"),
                (ViewId.FactorMoalagh, "فاکتورهای معلق"),
            }),
            (Permissions.DaryaftPardakhtMainManu, "دریافت و پرداخت", new[]
            {
                (ViewId.TasviehTarafHesab, "تسویه حساب طرف حساب"), (ViewId.AsnadMali, "اسناد مالی"),
                (ViewId.SanadMali, "سند مالی جدید"),
            }),
            (Permissions.AnbarMainManu, "انبار", new[]
            {
                (ViewId.Kala, "لیست کالاها"), (ViewId.SanadAnbarList, "لیست اسناد انبار"),
                (ViewId.TadileMojoodi, "تعدیل موجودی"), (ViewId.AnbarGardani, "انبارگردانی"),
            }),
            (Permissions.ReportsMainManu, "گزارشات", new[]
            {
                (ViewId.AsnadAnbarListReport, "گزارش اسناد انبار"), (ViewId.AsnadTarafHesab, "اسناد طرف حساب"),
                (ViewId.MoroorGardeshMaliTarafHesab, "گردش مالی طرف حساب"), (ViewId.TasviehFactorTarafHesab, "تسویه فاکتورهای طرف حساب"),
                (ViewId.TasviehBeTafkikKalaReport, "تسویه به تفکیک کالا"), (ViewId.BestankaranListReport, "بدهکاران و بستانکاران"),
                (ViewId.MoshtarianEtebariListReport, "مشتریان اعتباری"), (ViewId.Poorsant, "پورسانت"),
                (ViewId.ForooshNarafteHa, "کالاهای فروش نرفته"), (ViewId.SoodZyan, "سود و زیان فروشگاه"),
                (ViewId.SoodFactor, "سود فاکتور"), (ViewId.HazinehDaramad, "هزینه و درآمد"),
                (ViewId.ForooshReport, "گزارش فروش"), (ViewId.ForooshgahReport, "گزارش فروشگاه"),
                (ViewId.SefareshPointReport, "نقطه سفارش"), (ViewId.KardexTedadiRialiKala, "کاردکس کالا"),
                (ViewId.SamanehMoadian, "سامانه مودیان"),
            }),
            (Permissions.SettingsMainManu, "تنظیمات", new[]
            {
                (ViewId.Setting, "تنظیمات"), (ViewId.ChangePassword, "تغییر کلمه عبور"),
                (ViewId.SMERole, "نقش ها"), (ViewId.TarafHesab, "طرف حساب ها"),
                (ViewId.ShoabList, "شعب"), (ViewId.SendSMS, "ارسال پیامک"),
                (ViewId.BackupRestore, "پشتیبان گیری"), (ViewId.UpdateSoftware, "بروزرسانی نرم افزار"),
            }),
        };

        // Typed object so that this view model loads where WPF is missing (tests under Mono).
        object _contentTabItems, _menuGroups;
        /// <summary>
        /// Source of tab ids: it is only ever incremented, so ids start at 1 and a closed tab's id
        /// is never reused.
        /// </summary>
        int _lastTabId;

        public MainViewModel()
        {
            // The command parameter must be a ViewId, since it is cast directly.
            NavigateCommand = new FrooshgahRelayCommand(o => NavigateTo((ViewId)o));
            // All screen opening goes through Open, whether the message comes from NavigateTo or
            // from another screen.
            Messenger.Default.Register<NavigationMessage>(this, Open);
            Messenger.Default.Register<Messages>(this, message =>
            {
                // If no tab has App.CurrentTabId, FirstOrDefault yields null and CloseTab does
                // nothing.
                if (message == Messages.CloseCurrent)
                    CloseTab(ContentTabItems.FirstOrDefault(t => t.TabId == App.CurrentTabId));
                else if (message == Messages.ReloadMenu)
                {
                    // Dropping the cache makes the next read of MenuGroups rebuild the items and
                    // re-check every permission; the property change makes bindings read it again.
                    _menuGroups = null;
                    RaisePropertyChanged(() => MenuGroups);
                }
            });
        }

        /// <summary>
        /// Set by NavigateTo before Open checks permission, so it names the last requested view
        /// even when Open refuses it.
        /// </summary>
        public ViewId CurrentViewId { get; private set; }

        public FrooshgahRelayCommand NavigateCommand { get; }

        /// <summary>
        /// Created on first read and the same collection is returned afterwards, so bindings and
        /// tab code share one instance.
        /// </summary>
        public ObservableCollection<CloseableTabItem> ContentTabItems =>
            (ObservableCollection<CloseableTabItem>)(_contentTabItems ?? (_contentTabItems = new ObservableCollection<CloseableTabItem>()));

        /// <summary>Per group: its own item (the group's permission) and its entries.</summary>
        public List<IGrouping<MenuItem, MenuItem>> MenuGroups =>
            (List<IGrouping<MenuItem, MenuItem>>)(_menuGroups ?? (_menuGroups = Menu.SelectMany(g =>
            {
                // One group item is made per group and paired with every entry of that group.
                // Grouping by it therefore puts each group's entries under a single key, in Menu
                // order.
                var group = new MenuItem(PermissionHandler.HasPermission(g.Permission)) { Text = g.Text };
                return g.Items.Select(i => (group, item: new MenuItem(HasMenuPermission(g.Permission, i.View)) { View = i.View, Text = i.Text, Group = g.Text }));
            }).GroupBy(e => e.group, e => e.item).ToList()));

        /// <summary>
        /// Whether the role may use a menu entry: it holds the group's permission and the entry's
        /// own, the permission of the same name where there is one.
        /// </summary>
        internal static bool HasMenuPermission(Permissions group, ViewId view) =>
            PermissionHandler.HasPermission(group) &&
            (!Enum.TryParse(view.ToString(), true, out Permissions permission) || PermissionHandler.HasPermission(permission));

        /// <summary>
        /// Sends the request as a message rather than calling Open directly. That way menu
        /// navigation follows the same path as navigation from screens.
        /// </summary>
        public void NavigateTo(ViewId viewId)
        {
            // A ViewId without a factory is ignored, with no message and no error.
            if (!Screens.TryGetValue(viewId, out var create))
                return;
            // The view model is built before the permission check in Open, so its constructor runs
            // even for a screen the user may not open.
            var viewModel = create();
            CurrentViewId = viewId;
            // The title is the menu entry's text. For a ViewId missing from Menu, FirstOrDefault
            // returns the default tuple, whose Text is null.
            Messenger.Default.Send(new NavigationMessage
            {
                ViewModel = viewModel,
                WindowMessageType = WindowMessageType.New,
                WindowTitle = Menu.SelectMany(g => g.Items).FirstOrDefault(i => i.View == viewId).Text
            });
        }

        /// <summary>The screen each entry opens (made only when opened: some need WPF).</summary>
        static readonly Dictionary<ViewId, Func<ViewModel>> Screens = new Dictionary<ViewId, Func<ViewModel>>
        {
            [ViewId.AsnadTarafHesab] = () => new AsnadTarafHesabViewModel(),
            [ViewId.SoodFactor] = () => new SoodFactorReportViewModel(),
            [ViewId.Setting] = () => { var setting = new SettingViewModel(); setting.LoadKartKhanList(); return setting; },
            [ViewId.ChangePassword] = () => new User.ChangePasswordViewModel(),
            [ViewId.SMERole] = () => new User.SMERoleListViewModel(),
            [ViewId.BackupRestore] = () => new BackupRestoreViewModel(),
            [ViewId.SendSMS] = () => new SendSMSViewModel(),
            [ViewId.NewFactorForoosh] = () => new KharidForoosh.FactorViewModel(new Asnad { NoeSanad = NoeSanad.Foroosh }),
            [ViewId.NewFactorKharid] = () => new KharidForoosh.FactorViewModel(new Asnad { NoeSanad = NoeSanad.Kharid }),
            [ViewId.NewBargashtAzForoosh] = () => new KharidForoosh.FactorViewModel(new Asnad { NoeSanad = NoeSanad.BargashtAzForoosh }),
            [ViewId.NewOdatKharid] = () => new KharidForoosh.FactorViewModel(new Asnad { NoeSanad = NoeSanad.OdatKharid }),
            [ViewId.NewSefaresh] = () => new KharidForoosh.FactorViewModel(new Asnad { NoeSanad = NoeSanad.Sefaresh }),
            [ViewId.SanadAnbarList] = () => new KharidForoosh.SanadAnbarListViewModel(ForooshgahContext.NoeSanadAnbar.ToList(),
                new List<KharidForoosh.SanadAnbarListViewModel.SanadState> { KharidForoosh.SanadAnbarListViewModel.SanadState.TasviehShodeh, KharidForoosh.SanadAnbarListViewModel.SanadState.TalighShodeh }),
            [ViewId.TadileMojoodi] = () => new KharidForoosh.TadileMojoodiViewModel(new Asnad { NoeSanad = NoeSanad.TadilMojoodi }),
            [ViewId.AnbarGardani] = () => new AnbarGardaniListViewModel(),
            [ViewId.FactorForooshList] = () => FactorList(NoeSanad.Foroosh, KharidForoosh.FactorListViewModel.FactorState.TasviehShodeh, KharidForoosh.FactorListViewModel.FactorState.TasviehNaShodeh),
            [ViewId.FactorKharidList] = () => FactorList(NoeSanad.Kharid),
            [ViewId.BargashtAzForooshList] = () => FactorList(NoeSanad.BargashtAzForoosh),
            [ViewId.OdatKharidList] = () => FactorList(NoeSanad.OdatKharid),
            [ViewId.SefareshList] = () => FactorList(NoeSanad.Sefaresh),
            [ViewId.FactorMoalagh] = () => FactorList(NoeSanad.Foroosh, KharidForoosh.FactorListViewModel.FactorState.TalighShodeh),
            [ViewId.Kala] = () => new BaseTable.KalaListViewModel(false, 0),
            [ViewId.TarafHesab] = () => new BaseTable.TarafHesabListViewModel(),
            [ViewId.ShoabList] = () => new BaseTable.ShoabListViewModel(),
            [ViewId.KardexTedadiRialiKala] = () => new KardexTedadiRialiKalaViewModel(false),
            [ViewId.BestankaranListReport] = () => new BestankaranListReprotViewModel(),
            [ViewId.ForooshReport] = () => new ForooshReportViewModel(),
            [ViewId.ForooshgahReport] = () => new ForooshgahReportViewModel(),
            [ViewId.SefareshPointReport] = () => new SefareshPointReportViewModel(),
            [ViewId.SoodZyan] = () => new SoodZyanJameForooshgahViewModel(),
            [ViewId.UpdateSoftware] = () => new UpdateSoftwareViewModel(),
            [ViewId.AsnadAnbarListReport] = () => new AsnadAnbarListReportViewModel(),
            [ViewId.MoroorGardeshMaliTarafHesab] = () => new MoroorGardeshMaliTarafHesabViewModel(),
            [ViewId.TasviehFactorTarafHesab] = () => new TasviehFactorTarafHesabViewModel(),
            [ViewId.TasviehBeTafkikKalaReport] = () => new TasviehBeTafkikKalaReportViewModel(),
            [ViewId.MoshtarianEtebariListReport] = () => new MoshtarianEtebariListReprotViewModel(),
            [ViewId.Poorsant] = () => new PoorsantReportViewModel(),
            [ViewId.ForooshNarafteHa] = () => new ForooshNarafteHaReportViewModel(),
            [ViewId.HazinehDaramad] = () => new HazinehDaramadReportViewModel(),
            [ViewId.SamanehMoadian] = () => new SamanehMoadianViewModel(),
            [ViewId.TasviehTarafHesab] = () => new TasviehHesabViewModel(),
            [ViewId.AsnadMali] = () => new AsnadMaliListViewModel(),
            [ViewId.SanadMali] = () => new SanadMaliViewModel(),
        };

        /// <summary>
        /// With no states, null is passed rather than an empty list. For example, FactorKharidList
        /// calls FactorList(NoeSanad.Kharid), so states is empty and the list gets null.
        /// FactorMoalagh passes only TalighShodeh.
        /// </summary>
        static ViewModel FactorList(NoeSanad noeSanad, params KharidForoosh.FactorListViewModel.FactorState[] states) =>
            new KharidForoosh.FactorListViewModel(new List<NoeSanad> { noeSanad }, states.Length == 0 ? null : states.ToList());


        /// <summary>
        /// Shows the screen: New in a tab of its own, the other kinds in place of the current
        /// tab's screen (Refresh drops the one it replaces).
        /// </summary>
        void Open(NavigationMessage message)
        {
            var viewModel = message.ViewModel;
            // Checked before any tab changes, so a refused screen leaves the tabs as they were.
            if (!viewModel.HasPermission)
            {
                PersianRadWindow.Error("شما به این قسمت دسترسی ندارید");
                return;
            }
            // The screen is replaced in the selected tab, not in the tab that sent the message.
            var tab = ContentTabItems.FirstOrDefault(t => t.IsSelected);
            // A non-New message with no tab selected also opens a new tab. For example, the first
            // screen ever opened gets TabId 1 and the next New gets 2.
            if (message.WindowMessageType == WindowMessageType.New || tab == null)
            {
                tab = new CloseableTabItem();
                ContentTabItems.Add(tab);
                SetHeader(tab, message.WindowTitle, ++_lastTabId);
            }
            else
            {
                // Only Refresh disposes the replaced view model; other kinds swap the content
                // without calling Disposing on it.
                if (message.WindowMessageType == WindowMessageType.Refresh)
                    ((ViewModel)tab.Content).Disposing();
                // A null title keeps the tab's current header and id.
                if (message.WindowTitle != null)
                    SetHeader(tab, message.WindowTitle, tab.TabId);
            }
            // The order matters: the content and tab id are in place and the tab is selected
            // before Loading runs, so the screen loads already knowing its tab.
            tab.Content = viewModel;
            viewModel.CurrentTabId(tab.TabId);
            tab.IsSelected = true;
            viewModel.Loading();
        }

        /// <summary>
        /// The close handler captures this tab, so clicking close on a header always closes its own
        /// tab, whichever tab is selected.
        /// </summary>
        void SetHeader(CloseableTabItem tab, string title, int tabId) => tab.SetHeader(title, (s, e) => CloseTab(tab), tabId);

        void CloseTab(CloseableTabItem tab)
        {
            // Tabs whose content is not a ViewModel, and null tabs, are left open.
            var viewModel = tab?.Content as ViewModel;
            // Closing returning false lets the screen refuse to close, for example to keep unsaved
            // work.
            if (viewModel == null || !viewModel.Closing())
                return;
            // The tab is removed before Disposing runs, so the disposed view model is no longer
            // shown.
            ContentTabItems.Remove(tab);
            viewModel.Disposing();
        }

        /// <summary>Re-reads the goods the session holds, so they show the stock their documents stored.</summary>
        public static void UpdateMojoodiKala() => Refresh<Kala>();

        /// <summary>Re-reads the receipts and payments the session holds, so they show their stored totals.</summary>
        public static void UpdateMajmoo() => Refresh<SanadDaryaftPardakht>();

        /// <summary>
        /// Refreshes every entity of type T that the current NHibernate session holds, reloading
        /// its state from the database.
        /// </summary>
        static void Refresh<T>()
        {
            var session = SessionHandler.CurrentSession;
            // The entities are copied to a list first, so the loop does not walk the session's own
            // map while Refresh works on it.
            foreach (var entity in session.GetSessionImplementation().PersistenceContext.EntitiesByKey.Values.OfType<T>().ToList())
                session.Refresh(entity);
        }
    }
}
