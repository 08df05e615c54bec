/*
 * Placeholder single-entity view model over VahedSenfi with ID 0. ShoabListViewModel opens it
 * instead of ShobehViewModel when CanNew is false and no existing ID is requested.
 */
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    internal sealed class EmptyShobehViewModel : SingleEntityViewModel<VahedSenfi>
    {
        public EmptyShobehViewModel()
            : base(0, new VahedSenfiRepository())
        {
        }

        protected override Mercury.Framework.EntityListViewModel<VahedSenfi> CreateListViewModel() => new ShoabListViewModel();
    }
}
