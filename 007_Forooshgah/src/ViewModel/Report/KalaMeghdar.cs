/*
 * Holds a plain pair: an integer KalaID and a decimal Meghdar.
 */
namespace Forooshgah.ViewModel.Report
{
    internal class KalaMeghdar
    {
        /// <summary>
        /// Public mutable fields with no checks, so any value is accepted.
        /// </summary>
        public int KalaID;
        public decimal Meghdar;
    }
}
