/*
 * Values follow declaration order: Error 0, Warning 1, Information 2, Custom 3.
 */
namespace Forooshgah.Common
{
    public enum LogType
    {
        Error,
        Warning,
        Information,
        Custom,
    }
}
