/*
 * Changes the signed-in user's password from a form with three password boxes. The view passes its
 * UserControl to SaveCommand. The command's action finds the boxes by name and checks the current
 * password against ForooshgahContext.User. It then checks that the new password matches its
 * confirmation, saves the user and empties the boxes.
 */
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.UIModel;

namespace Forooshgah.ViewModel.User
{
    using Mercury.Framework;
    using System;
    using System.Linq;
    using System.Windows.Controls;


    public class ChangePasswordViewModel : ViewModel
    {
        #region Properties
        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.ChangePassword);
        #endregion
        public ChangePasswordViewModel()
        {
            // The command takes the whole UserControl as its parameter because the password values
            // are read straight from the PasswordBox controls, not from view-model properties.
            this.SaveCommand = new FrooshgahRelayCommand<UserControl>(this.SaveChangePasswordAction);
            // Sets the help index used for this screen.
            HelpIndexing.Index = HelpIndedx.TagheereKalamehOboor;
        }

        void ClearForm(UserControl userControl)
        {
            // First throws if no PasswordBox with this exact Name exists in the control, so these
            // names must match the view.
            var pasCurrentPass = userControl.ChildrenOfType<PasswordBox>().First(pass => pass.Name == "CurrentPassword");
            var pasNewPass = userControl.ChildrenOfType<PasswordBox>().First(pass => pass.Name == "NewPassword");
            var pasConfirmNewPass = userControl.ChildrenOfType<PasswordBox>().First(pass => pass.Name == "ConfirmNewPassword");
            pasCurrentPass.Password = string.Empty;
            pasNewPass.Password = string.Empty;
            pasConfirmNewPass.Password = string.Empty;
        }

        public FrooshgahRelayCommand<UserControl> SaveCommand { get; set; }
        void SaveChangePasswordAction(UserControl userControl)
        {
            var pasCurrentPass = userControl.ChildrenOfType<PasswordBox>().First(pass=>pass.Name== "CurrentPassword");
            var pasNewPass = userControl.ChildrenOfType<PasswordBox>().First(pass=>pass.Name== "NewPassword");
            var pasConfirmNewPass = userControl.ChildrenOfType<PasswordBox>().First(pass=>pass.Name== "ConfirmNewPassword");
            // Each failed check shows an error and returns before anything changes, so the typed
            // values stay in the boxes to be corrected.
            if (ForooshgahContext.User.Password != pasCurrentPass.Password)
            {
                PersianRadWindow.Error("کلمه عبور فعلی اشتباه است");
                return;
            }

            if (pasNewPass.Password != pasConfirmNewPass.Password)
            {
                PersianRadWindow.Error("کلمه عبور جدید با تکرار آن یکسان نمی باشد");
                return;
            }
            // The new password is stored on the context's user and saved, and the form is cleared
            // only after that succeeds.
            ForooshgahContext.User.Password = pasNewPass.Password;
            ForooshgahContext.User.Save();
            PersianRadWindow.Message("کلمه عبور با موفقیت تغییر یافت");
            ClearForm(userControl);
        }
        #region GetMethods
        #endregion
    }
}
