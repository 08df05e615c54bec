/*
 * Holds an empty internal class with only a parameterless constructor.
 */
namespace Forooshgah.ViewModel.Dialog
{
    class WindowDialogViewModel
    {
        public WindowDialogViewModel()
        {

        }
    }
}
