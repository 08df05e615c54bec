/*
 * Two values in declaration order: Daryaft is 0, Pardakht is 1.
 */
namespace Forooshgah.ViewModel.Common
{
    public enum PaymentKind
    {
        Daryaft,
        Pardakht
    }
}
