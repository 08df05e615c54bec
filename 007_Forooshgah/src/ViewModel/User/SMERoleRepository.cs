/*
 * Supplies roles to the role screens: Query returns the context's Role set with no filter, and
 * HasPermission is true for every user.
 */
using Forooshgah.Helper;
using Forooshgah.ViewModel.Core;
using System.Linq;

namespace Forooshgah.ViewModel.User
{
	 class SMERoleRepository : Repository<SMERole>
	{
        #region Properties
        public override bool HasPermission => true;
        #endregion

        #region PublicMethods
        public override IQueryable<SMERole> Query()
        {
             return ForooshgahContext.Role;
        }
       

        #endregion
    }

}
