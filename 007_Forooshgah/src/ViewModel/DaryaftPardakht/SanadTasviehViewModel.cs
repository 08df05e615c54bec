using System.Collections.Generic;
using System.Linq;

namespace Forooshgah.ViewModel.DaryaftPardakht
{
    /// <summary>Read-only view of settlement documents: the invoices each one settles and by how much.</summary>
    internal class SanadTasviehViewModel : ViewModel
    {
        public SanadTasviehViewModel(List<SanadTasvieh> sanadTasviehList)
        {
            SanadTasviehList = sanadTasviehList;
            Radifha = sanadTasviehList.SelectMany(s => s.Radifha).ToList();
        }

        public List<SanadTasvieh> SanadTasviehList { get; }

        public List<RadifSanadTasvieh> Radifha { get; }
    }
}
