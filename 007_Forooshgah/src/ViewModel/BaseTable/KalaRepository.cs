/*
 * Gives the Kala entity a repository that reads straight from ForooshgahContext, either as a plain
 * or a disposable queryable, with a permission check that always passes and new instances that
 * start with Khedmat false.
 */
using System.Linq;
using Forooshgah.ViewModel.Core;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using Mercury.Framework;

namespace Forooshgah.ViewModel.BaseTable
{
    class KalaRepository : Repository<Kala>
    {
        public override bool HasPermission
        {
            get
            {
                return true;
            }
        }

        public override DisposableQueryable<Kala> DisposableQuery()
        {
            return ForooshgahContext.DisposableKala;           
        }

        public override System.Linq.IQueryable<Kala> Query()
        {
            return ForooshgahContext.Kala;
        }

        protected override Kala CreateInternal()
        {
            // New records get Khedmat false before any caller sets it.
            return new Kala { Khedmat = false };
        }
    }
}
