/*
 * Repository for HesabBanki that always grants permission, queries the whole context set, and
 * creates new records already marked active.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    internal class HesabBankiRepository : Repository<HesabBanki>
    {
        public override bool HasPermission
        {
            get { return true; }
        }

        public override IQueryable<HesabBanki> Query()
        {
            return ForooshgahContext.HesabBanki;
        }

        /// <summary>
        /// New records start with HesabFaalAst set to true rather than the bool default of false.
        /// </summary>
        protected override HesabBanki CreateInternal()
        {
            return new HesabBanki
            {
                HesabFaalAst = true,
            };
        }
    }
}
