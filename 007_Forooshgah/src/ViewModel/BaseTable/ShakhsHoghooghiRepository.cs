/*
 * Repository for ShakhsHoghooghi: HasPermission always returns true, CreateInternal builds a new
 * ShakhsHoghooghi, and querying comes from the sealed base methods.
 */
using Forooshgah.ViewModel.Core;

namespace Forooshgah.ViewModel.BaseTable
{
    sealed class ShakhsHoghooghiRepository : TarafHesabBirooniRepository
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
            return new ShakhsHoghooghi();
        }
    }
}
