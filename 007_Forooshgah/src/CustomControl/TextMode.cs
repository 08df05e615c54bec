/*
 * Values follow declaration order, from Normal 0 through Ip 7.
 */
namespace Forooshgah.CustomControl
{
    public enum TextMode
    {
        Normal,
        Integer,
        Precentage,
        Decimal,
        Alphabet,
        AlphaNumeric,
        Separated,
        Ip
    }
}
