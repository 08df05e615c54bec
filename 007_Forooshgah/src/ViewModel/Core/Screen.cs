namespace Forooshgah.ViewModel.Core
{
    /// <summary>A screen with a title and the rights to edit, add and delete on it.</summary>
    abstract class Screen : ViewModel, IScreen
    {
        public abstract string Title { get; }
        public virtual bool CanEdit => true;
        public virtual bool CanNew => true;
        public virtual bool CanDelete => true;
    }
}
