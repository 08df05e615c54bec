/*
 * Names three code-page choices with the fixed values 1, 2 and 32.
 */
namespace AltaDex.Enums
{
    public enum CodePages
    {
        Ansi256 = 1,
        Pars = 2,
        Farsi_ISIRI_4873_Standard__32 = 32
    }
}
