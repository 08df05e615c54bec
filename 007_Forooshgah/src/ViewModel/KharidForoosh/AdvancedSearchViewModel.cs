using System;

namespace Forooshgah.ViewModel.KharidForoosh
{
    /// <summary>
    /// Goods search of the stock adjustment screen. Sale-side documents search only saleable
    /// goods; the chosen good is handed on with the quantity one.
    /// </summary>
    public class AdvancedSearchViewModel : ViewModel
    {
        readonly KalaSearchViewModel _kalaSearch;

        public AdvancedSearchViewModel(NoeSanad factorType, int anbarId)
        {
            var forooshi = factorType == NoeSanad.Foroosh || factorType == NoeSanad.Sefaresh;
            _kalaSearch = new KalaSearchViewModel(ActiveViewModel.TadilMojoodi, anbarId, kala => !forooshi || kala.GhabelForoosh, false);
            _kalaSearch.KalaSelected += kala => KalaSelected?.Invoke(kala, 1);
        }

        public event Action<Kala, decimal> KalaSelected;

        public string SearchText
        {
            get => _kalaSearch.SearchText;
            set
            {
                _kalaSearch.SearchText = value;
                RaisePropertyChanged(nameof(SearchText));
            }
        }

        public System.Collections.Generic.List<Kala> KalaList => _kalaSearch.KalaList;

        public void SetAnbarId(int anbarId) => _kalaSearch.SetAnbarId(anbarId);
    }
}
