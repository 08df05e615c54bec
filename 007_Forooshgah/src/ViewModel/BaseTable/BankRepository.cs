/*
 * Exposes every Bank row in the context as the repository query, with permission always granted.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    class BankRepository : Repository<Bank>
    {
        public override bool HasPermission => true;

        public override IQueryable<Bank> Query()
        {
            return ForooshgahContext.Bank;
        }
    }
}
