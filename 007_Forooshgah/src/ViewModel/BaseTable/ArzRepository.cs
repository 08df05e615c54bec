/*
 * Exposes every Arz row in the context as the repository query, with permission always granted.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    class ArzRepository : Repository<Arz>
    {
        public override bool HasPermission => true;

        public override IQueryable<Arz> Query()
        {
            return ForooshgahContext.Arz;
        }
    }
}
