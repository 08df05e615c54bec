/*
 * Adds a delete confirmation to IInteractionService by handing it to PersianRadWindow and
 * returning its answer.
 */
using System.Windows;

namespace Forooshgah.ViewModel.Core
{
    static class InteractionServiceExtensions
    {
        public static bool DeleteConfirm(this IInteractionService self)
        {
            return Helper.PersianRadWindow.DeleteConfirm();
        }
    }
}
