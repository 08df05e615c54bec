using Forooshgah.Helper;

namespace Forooshgah.ViewModel
{
    /// <summary>Notices sent through Messenger.Default between the screens and the main window.</summary>
    public enum Messages
    {
        CloseCurrent,
        ReloadMenu,
        UpdateChecks,
        UpdateDorehMaliList
    }

    /// <summary>Asks the main window to show ViewModel, as WindowMessageType says, under WindowTitle.</summary>
    public class NavigationMessage
    {
        public global::Forooshgah.ViewModel.ViewModel ViewModel { get; set; }
        public WindowMessageType WindowMessageType { get; set; }
        public string WindowTitle { get; set; }
    }
}
