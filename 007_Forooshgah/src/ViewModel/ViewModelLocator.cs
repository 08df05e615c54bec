/*
 * Runs the application's startup sequence and hands out window view models. Each property creates
 * its view model on first access, and Splash and Login also subscribe to Closed at that moment.
 * Closing the splash runs the SoftwareLock sign check and, when needed, the startup window, then
 * shows the login window. Closing the login window opens the main window on success and shuts the
 * application down either way.
 */
using Forooshgah.View.Login;
using NHibernate.Util;
using Telerik.Windows.Controls;

namespace Forooshgah.ViewModel
{
    using Mercury.Framework;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Helper;
    using View;

    class ReceivedCall
    {
        public string Phone { get; set; }
        public string Name { get; set; }
        public bool AddTarafHesabBtnVisibility { get; set; }

        public int Line { get; set; }

        public bool IsClosed { get; set; }

        /// <summary>
        /// The call time is kept as a string, not as a DateTime value.
        /// </summary>
        public string DateTime { get; set; }
    }

    class ViewModelLocator
    {
        #region ViewModels
        private LoginWindowViewModel _loginWindowViewModel;
        private SplashWindowViewModel _splashWindowViewModel;
        private MainWindowViewModel _mainWindowViewModel;
        private StartupWindowViewModel _startupWindowViewModel;
        private SoftwareLockViewModel _softwareLockViewModel;

        /// <summary>
        /// First run means the context holds no DorehMaliFaal records yet.
        /// </summary>
        private static bool IsFirstRun => !ForooshgahContext.DorehMaliFaal.Any();

        private void SplashWindowViewModel_Closed()
        {
            // On a failed check, the app calls RunAsAdministrator when it is not elevated, shows
            // the startup window and checks again; a second failure shuts the application down.
            var checkSign = SoftwareLock.CheckSign();
            if (!checkSign)
            {
                if (!PublicFunctions.IsAdministrator())
                    PublicFunctions.RunAsAdministrator("");
                var window = new NewStartupWindow();
                window.ShowDialog();
                checkSign = SoftwareLock.CheckSign();

                if (!checkSign)
                {
                    Application.Current.Shutdown();
                    return;
                }
            }

            // On first run the startup window must close with DialogResult true; otherwise the
            // application shuts down before login.
            if (IsFirstRun)
            {
                var enterPage = new NewStartupWindow();
                enterPage.ShowDialog();
                if (enterPage.DialogResult != true)
                {
                    Application.Current.Shutdown();
                    return;
                }
            }

            var newLoginWindow = new NewLoginWindow();
            // Event registration runs only after both checks pass, just before the modal login
            // dialog, which blocks until the login window closes.
            RegisterAllEvent();
            newLoginWindow.ShowDialog();

            return;
        }

        private void RegisterAllEvent()
        {
            Forooshgah.ElementsController.IControlManager cm = new Forooshgah.ElementsController.ControlManager();
            cm.RegisterEvent(typeof(RadGridView));
            cm.RegisterEvent(typeof(PasswordBox));
            cm.RegisterEvent(typeof(TextBox));
        }

        private void LoginWindowViewModel_Closed()
        {
            // A null view model or a null LoginResult counts as a failed login, so the main window
            // is skipped.
            if ((_loginWindowViewModel?.LoginResult).GetValueOrDefault(false))
            {
                // Report viewer options are set before the main window opens, hiding the page
                // design, send e-mail and new page buttons.
                Stimulsoft.Report.StiOptions.Viewer.Windows.ShowPageDesignButton = false;
                Stimulsoft.Report.StiOptions.Viewer.Windows.ShowSendEMailButton = false;
                Stimulsoft.Report.StiOptions.Viewer.Windows.ShowPageNewButton = false;

                var settingViewModel = new Setting.SettingViewModel();
                var kartKhanListCacheCount = settingViewModel.LoadKartKhanList();
                // A count of 0 from LoadKartKhanList makes it call SaveKartKhanList.
                if (kartKhanListCacheCount == 0)
                    settingViewModel.SaveKartKhanList();
                settingViewModel.ConnectRadinScale();

                if (_mainWindowViewModel == null)
                    _mainWindowViewModel = new MainWindowViewModel();

                var window = new MainWindow();
                // ShowDialog blocks until the main window closes, and the Shutdown below then ends
                // the application; after a failed login it runs at once.
                window.ShowDialog();
            }

            Application.Current?.Shutdown();
        }
        #endregion
        public MainWindowViewModel Main => _mainWindowViewModel;
        public LoginWindowViewModel Login
        {
            get
            {
                // Because creation is lazy, the Closed handler is attached once, on first access.
                if (_loginWindowViewModel == null)
                {
                    _loginWindowViewModel = new LoginWindowViewModel();
                    _loginWindowViewModel.Closed += LoginWindowViewModel_Closed;
                }
                return _loginWindowViewModel;
            }
        }

        public SplashWindowViewModel Splash
        {
            get
            {
                if (_splashWindowViewModel == null)
                {
                    _splashWindowViewModel = new SplashWindowViewModel();
                    _splashWindowViewModel.Closed += SplashWindowViewModel_Closed;
                }
                return _splashWindowViewModel;
            }
        }

        public StartupWindowViewModel StartupWindowViewModel
        {
            get
            {
                // Created lazily like Login and Splash, but without any Closed subscription.
                if (_startupWindowViewModel == null)
                {
                    _startupWindowViewModel = new StartupWindowViewModel();
                }
                return _startupWindowViewModel;
            }
        }

        public SoftwareLockViewModel SoftwareLockViewModel
        {
            get
            {
                if (_softwareLockViewModel == null)
                {
                    _softwareLockViewModel = new SoftwareLockViewModel();
                }
                return _softwareLockViewModel;
            }
        }
    }
}
