/*
 * The values -1, 0 and 1 match what Math.Sign returns, so such a result can be cast straight to
 * this enum.
 */
namespace Forooshgah.Helper
{
    public enum TarazType
    {
        Manfi = -1,
        Sefr = 0,
        Mosbat = 1
    }
}
