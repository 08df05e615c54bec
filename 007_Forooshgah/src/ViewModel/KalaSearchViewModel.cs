using System;
using System.Collections.Generic;
using System.Linq;
using Forooshgah.UIModel;
using System.Linq.Expressions;

namespace Forooshgah.ViewModel
{
    /// <summary>The screen a goods search serves.</summary>
    public enum ActiveViewModel
    {
        Factor,
        SanadAnbar,
        TadilMojoodi
    }

    /// <summary>
    /// Goods search of the document screens: the text is looked up as a barcode or code first,
    /// then in the titles; a single match is handed on through KalaSelected.
    /// </summary>
    public class KalaSearchViewModel : ViewModel
    {
        readonly Expression<Func<Kala, bool>> _filter;
        readonly bool _onlyMojood;
        int _anbarId;
        string _searchText;
        List<Kala> _kalaList = new List<Kala>();

        public KalaSearchViewModel(ActiveViewModel activeViewModel, int anbarId, Expression<Func<Kala, bool>> filter, bool onlyMojood)
        {
            _anbarId = anbarId;
            _filter = filter ?? (item => true);
            _onlyMojood = onlyMojood;
            SelectKalaCommand = new FrooshgahRelayCommand<Kala>(OnKalaSelected);
        }

        public event Action<Kala> KalaSelected;

        public FrooshgahRelayCommand<Kala> SelectKalaCommand { get; set; }

        public int AnbarId => _anbarId;

        /// <summary>Goods that matched the last search when more than one did.</summary>
        public List<Kala> KalaList { get => _kalaList; set => Set(ref _kalaList, value); }

        public string SearchText
        {
            get => _searchText;
            set
            {
                Set(ref _searchText, value);
                Search(value);
            }
        }

        public void SetAnbarId(int anbarId) => _anbarId = anbarId;

        public override void SelectingTab() => KalaList = new List<Kala>();

        public override void Disposing() => KalaSelected = null;

        /// <summary>
        /// An exact barcode or code wins; otherwise the goods whose title holds the text. With
        /// onlyMojood set, goods with no stock in the warehouse are left out.
        /// </summary>
        public void Search(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            text = text.Trim();
            var query = ForooshgahContext.Kala.Where(_filter);
            var found = query.Where(kala => kala.Barcode == text || kala.Code.ToString() == text).ToList();
            if (found.Count == 0)
                found = query.Where(kala => kala.Onvan.Contains(text)).OrderBy(kala => kala.Onvan).ToList();
            if (_onlyMojood)
            {
                var anbarId = _anbarId;
                var mojood = ForooshgahContext.MojoodijAnbar.Where(m => m.Anbar.ID == anbarId && m.Mojoodi > 0).Select(m => m.Kala.ID).ToList();
                found = found.Where(kala => kala.Khedmat || mojood.Contains(kala.ID)).ToList();
            }
            if (found.Count == 1)
            {
                OnKalaSelected(found[0]);
                return;
            }
            KalaList = found;
        }

        void OnKalaSelected(Kala kala)
        {
            KalaList = new List<Kala>();
            _searchText = "";
            RaisePropertyChanged(nameof(SearchText));
            KalaSelected?.Invoke(kala);
        }
    }
}
