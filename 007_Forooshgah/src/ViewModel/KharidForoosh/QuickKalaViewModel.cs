namespace Forooshgah.ViewModel.KharidForoosh
{
    /// <summary>Quick goods entry panel of a goods document; nothing of it is used in this version.</summary>
    public class QuickKalaViewModel : ViewModel
    {
        public override bool HasPermission => true;
    }
}
