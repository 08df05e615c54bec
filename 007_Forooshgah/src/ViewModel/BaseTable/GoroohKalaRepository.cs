/*
 * Repository giving unconditional permission and unfiltered access to the GoroohKala set of
 * ForooshgahContext, with the base class's item creation left unchanged.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    internal class GoroohKalaRepository : Repository<GoroohKala>
    {
        public override bool HasPermission
        {
            get { return true; }
        }

        public override IQueryable<GoroohKala> Query()
        {
            return ForooshgahContext.GoroohKala;
        }
    }
}
