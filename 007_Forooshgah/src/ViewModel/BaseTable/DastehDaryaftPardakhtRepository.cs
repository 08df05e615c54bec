/*
 * Repository for DastehDaryaftPardakht that always grants permission, and whose Query returns the
 * whole ForooshgahContext set with no filter applied.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    internal class DastehDaryaftPardakhtRepository : Repository<DastehDaryaftPardakht>
    {
        public override bool HasPermission
        {
            get { return true; }
        }

        public override IQueryable<DastehDaryaftPardakht> Query()
        {
            return ForooshgahContext.DastehDaryaftPardakht;
        }
    }
}
