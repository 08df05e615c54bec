/*
 * Repository for ShakhsHaghighi: HasPermission always returns true, CreateInternal builds a new
 * ShakhsHaghighi, and querying comes from the sealed base methods.
 */
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    sealed class ShakhsHaghighiRepository : TarafHesabBirooniRepository
    {
        public override bool HasPermission
        {
            get
            {
                return true;
            }
        }

        protected override TarafHesabBirooni CreateInternal()
        {
            return new ShakhsHaghighi();
        }
    }
}
