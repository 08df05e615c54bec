using System.Collections.Generic;
using Forooshgah.Helper;
using GalaSoft.MvvmLight.Messaging;

namespace Forooshgah.ViewModel.Core
{
    /// <summary>
    /// Navigation of the entity screens within their tab (a list and its item's form), through
    /// the main window's NavigationMessage. A journaled screen is remembered so GoBack can show
    /// the one before it again.
    /// </summary>
    class NavigationService : INavigationService
    {
        readonly Stack<ViewModel> _journal = new Stack<ViewModel>();

        public void NavigateTo(object obj, bool journal = true, int pageId = 0, bool isClosed = false)
        {
            var viewModel = (ViewModel)obj;
            if (journal)
                _journal.Push(viewModel);
            Messenger.Default.Send(new NavigationMessage { ViewModel = viewModel, WindowMessageType = journal ? WindowMessageType.Next : WindowMessageType.Inside });
            // As the screens do by hand: the tab that navigated stays the current one, so
            // CloseCurrent closes it.
            if (pageId != 0)
                App.CurrentTabId = pageId;
            if (isClosed)
                Messenger.Default.Send(Messages.CloseCurrent);
        }

        public void GoBack()
        {
            if (_journal.Count < 2)
                return;
            _journal.Pop();
            Messenger.Default.Send(new NavigationMessage { ViewModel = _journal.Peek(), WindowMessageType = WindowMessageType.Back });
        }
    }
}
