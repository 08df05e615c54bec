/*
 * Implements INotificationService with no members. Its extension methods pass error and
 * delete-success messages to PersianRadWindow; the self argument only selects the extension.
 */
using System.Windows;

namespace Forooshgah.ViewModel.Core
{
    class NotificationService : INotificationService
    {
    }

    static class NotificationServiceExtensions
    {
        public static void Error(this INotificationService self, string message)
        {
            Helper.PersianRadWindow.Error(message);
        }
        public static void DeleteSuccessful(this INotificationService self)
        {
            Helper.PersianRadWindow.SuccessfulDeleteMessage();
        }
    }
}
