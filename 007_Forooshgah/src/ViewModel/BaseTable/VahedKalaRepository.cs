/*
 * Repository for VahedKala that always grants permission and whose Query returns the unfiltered
 * ForooshgahContext set.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    internal class VahedKalaRepository : Repository<VahedKala>
    {
        public override bool HasPermission
        {
            get { return true; }
        }

        public override IQueryable<VahedKala> Query()
        {
            return ForooshgahContext.VahedKala;
        }
    }
}
