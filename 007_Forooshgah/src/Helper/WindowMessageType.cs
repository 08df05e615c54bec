/*
 * Five values in declaration order, from New 0 through Back 4.
 */
namespace Forooshgah.Helper
{
   public enum WindowMessageType
   {
        New,
        Refresh,
        Inside,
        Next,
        Back
    }
}
