/*
 * The optional defaults (journal true, pageId 0, isClosed false) are compiled into each caller.
 */
namespace Forooshgah.ViewModel.Core
{
    internal interface INavigationService
    {
        void NavigateTo(object obj, bool journal =true, int pageId = 0, bool isClosed = false);
        void GoBack();
    }
}
