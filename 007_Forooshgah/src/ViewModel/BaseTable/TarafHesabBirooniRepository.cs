/*
 * Base repository for TarafHesabBirooni; Query and DisposableQuery are sealed to the
 * ForooshgahContext sources, so a subclass can only choose which subtype CreateInternal returns.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;
using Mercury.Framework;

namespace Forooshgah.ViewModel.BaseTable
{
    abstract class TarafHesabBirooniRepository : Repository<TarafHesabBirooni>
    {
        protected abstract override TarafHesabBirooni CreateInternal();

        public sealed override DisposableQueryable<TarafHesabBirooni> DisposableQuery()
        {
            return ForooshgahContext.DisposableTarafHesabBirooni;
        }

        public sealed override IQueryable<TarafHesabBirooni> Query()
        {
            return ForooshgahContext.TarafHesabBirooni;
        }
    }
}
