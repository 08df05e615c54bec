using System;
using System.Linq;
using System.Windows;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Mercury.Framework;
using NHibernate.Linq;

namespace Forooshgah.ViewModel
{
    /// <summary>
    /// The login: the user name and password are checked against the stored users (the password as
    /// ChangePasswordViewModel stores it); the user found becomes the logged-in user and cashier.
    /// Closed is raised when the window closes, LoginResult telling whether a user logged in.
    /// </summary>
    class LoginWindowViewModel : ViewModel
    {
        string _message;

        public LoginWindowViewModel()
        {
            LoginCommand = new FrooshgahRelayCommand(w =>
            {
                if (Login())
                    ((Window)w).Close();
            });
            ClosedCommand = new FrooshgahRelayCommand(o => Closed?.Invoke());
        }

        public event Action Closed;

        public bool LoginResult { get; private set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        public string Message
        {
            get => _message;
            set => Set(ref _message, value);
        }

        public FrooshgahRelayCommand LoginCommand { get; }
        public FrooshgahRelayCommand ClosedCommand { get; }

        public bool Login()
        {
            LoginResult = false;
            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password))
            {
                Message = "نام کاربری و کلمه عبور را وارد کنید";
                return false;
            }
            var user = SessionHandler.CurrentSession.Query<Forooshgah.User>().FirstOrDefault(u => u.UserName == UserName);
            if (user == null || user.Password != Password)
            {
                Message = "نام کاربری یا کلمه عبور اشتباه است";
                return false;
            }
            ForooshgahContext.User = user;
            ForooshgahContext.LoggedInSandooghdar = SessionHandler.CurrentSession.Query<Karmand>().FirstOrDefault(k => k.User.ID == user.ID);
            if (ConfigHelper.GetShobeh())
                App.ShobehJari = ForooshgahContext.ShobehUserSettings.ShobehJari;
            Message = null;
            return LoginResult = true;
        }
    }
}
