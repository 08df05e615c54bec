/*
 * It has no access modifier, so it is internal. haghighi is 0 and hoghooghi is 1.
 */
namespace Forooshgah.ViewModel.Dialog
{
    enum SheetName
    {
        haghighi,
        hoghooghi
    }
}
