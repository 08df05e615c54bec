/*
 * Screens expose a read-only Title and a read-only HasPermission flag.
 */
namespace Forooshgah.ViewModel.Core
{
    internal interface IScreen
    {
        string Title { get; }
        bool HasPermission { get; }
    }
}
