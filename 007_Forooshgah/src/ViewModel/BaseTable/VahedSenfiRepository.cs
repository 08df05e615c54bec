/*
 * Repository for VahedSenfi, used by ShoabListViewModel, ShobehViewModel and EmptyShobehViewModel.
 * It always grants permission and returns the unfiltered context set.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    internal class VahedSenfiRepository : Repository<VahedSenfi>
    {
        public override bool HasPermission
        {
            get { return true; }
        }

        public override IQueryable<VahedSenfi> Query()
        {
            return ForooshgahContext.VahedSenfi;
        }
    }
}
