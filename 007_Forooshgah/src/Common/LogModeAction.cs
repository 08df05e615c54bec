/*
 * Values follow declaration order: New is 0, Save 1, Delete 2.
 */
namespace Forooshgah.Common
{
    public enum LogModeAction
    {
        New,
        Save,
        Delete
    }
}
