using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Forooshgah.Common;
using Forooshgah.Log.Logger;
using Telerik.Windows.Controls;

namespace Forooshgah.Helper
{
    /// <summary>
    /// The program's message boxes (Telerik RadWindow) with Persian titles and texts. A box that
    /// can't be shown is logged, and a question then counts as not confirmed.
    /// </summary>
    public static class PersianRadWindow
    {
        public static void Error(string message, EventHandler<WindowClosedEventArgs> closed = null) => Alert("خطا", message, closed);

        public static void Message(string message) => Alert("پیام", message);

        public static void SuccessfulSaveMessage() => Message("اطلاعات با موفقیت ذخیره شد");

        public static void SuccessfulDeleteMessage() => Message("اطلاعات با موفقیت حذف شد");

        public static void NoRowSelectedError() => Error("هیچ ردیفی انتخاب نشده است");

        /// <summary>The errors of an entity (or other validated object) that failed validation.</summary>
        public static void ShowErrors(IDataErrorInfo entity) => Error(entity.Error);

        public static void SaveError(IDataErrorInfo entity) => Error("اطلاعات ذخیره نشد:" + Environment.NewLine + entity.Error);

        public static bool Confirm(string message)
        {
            var confirmed = false;
            Ask(message, (s, e) => confirmed = e.DialogResult == true);
            return confirmed;
        }

        public static bool DeleteConfirm() => Confirm("آیا از حذف اطمینان دارید؟");

        /// <summary>Asks about deleting; closed gets the answer (DialogResult null when closed without one).</summary>
        public static void DeleteConfirm(EventHandler<WindowClosedEventArgs> closed) => Ask("آیا از حذف اطمینان دارید؟", closed);

        static void Alert(string header, string message, EventHandler<WindowClosedEventArgs> closed = null)
        {
            try
            {
                ShowAlert(header, message, closed);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        static void Ask(string message, EventHandler<WindowClosedEventArgs> closed)
        {
            try
            {
                ShowConfirm(message, closed);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        // Kept apart so that a missing window system fails in the call, inside the callers' try.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ShowAlert(string header, string message, EventHandler<WindowClosedEventArgs> closed) =>
            RadWindow.Alert(new DialogParameters { Header = header, Content = message, Closed = closed });

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ShowConfirm(string message, EventHandler<WindowClosedEventArgs> closed) =>
            RadWindow.Confirm(new DialogParameters { Header = "تایید", Content = message, Closed = closed });

        static void Log(Exception ex) =>
            LogManager.Instance.LogError(new LogData(LogEnumManger.Instance.ExceptionLogIDCreator(LogExceptionID.ID_PersianRadWindow), MethodBase.GetCurrentMethod().Name, ex.Message, ex.StackTrace));
    }
}
