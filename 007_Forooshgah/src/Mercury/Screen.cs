using Forooshgah.ViewModel.Core;

namespace Mercury.Framework
{
    /// <summary>
    /// A screen of the program: its title and whether the user may add or delete on it (editing: ViewModel.CanEdit).
    /// </summary>
    public abstract class Screen : Forooshgah.ViewModel.ViewModel, IScreen
    {
        public virtual string Title => string.Empty;

        public virtual bool CanNew => true;

        public virtual bool CanDelete => true;
    }
}
