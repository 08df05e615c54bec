/*
 * Values follow declaration order: Default 0, EventArgs 1, SourceDataContext 2, SelectedItem 3.
 */
namespace Forooshgah.ViewModel.Core.Markup
{
    public enum ActionParameter
    {
        Default,
        EventArgs,
        SourceDataContext,
        SelectedItem
    }
}
