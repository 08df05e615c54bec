/*
 * Implements IInteractionService with no members; its behaviour comes from extension methods.
 */
using Telerik.Windows.Controls;
using System.Windows;


namespace Forooshgah.ViewModel.Core
{
    class InteractionService: IInteractionService
    {
    }
}
