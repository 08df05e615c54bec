/*
 * Shows the SanadHa rows of one TarafHesab, filtered by branch. All TarafHesab records are loaded
 * once at construction as the pick list. Running SearchCommand or changing SelectedShobeh queries
 * ForooshgahContext.SanadHa with the chosen TarafHesab ID and branch ID, and stores the result,
 * which notifies the view through Set.
 */
using GalaSoft.MvvmLight;
using Forooshgah.Common;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using System.Collections.Generic;
using System.Linq;

namespace Forooshgah.ViewModel.Report
{
    public class AsnadTarafHesabViewModel : ViewModel
    {
        public override bool HasPermission
        {
            get => PermissionHandler.HasPermission(Permissions.AsnadTarafHesab);
        }

        public AsnadTarafHesabViewModel()
        {
            SearchCommand = new FrooshgahRelayCommand(SearchToAsnadTarafHesabAction);
            // Loaded once; records added later appear only in a new instance of this view model.
            TarafMoghabelSource = ForooshgahContext.TarafHesab.ToList();
        }

        private List<TarafHesab> _tarafMoghabelSource;
        public List<TarafHesab> TarafMoghabelSource
        {
            get { return _tarafMoghabelSource; }
            set { Set(ref _tarafMoghabelSource, value); }
        }

        private TarafHesab _selectedTarafMoghabel;
        public TarafHesab SelectedTarafMoghabel
        {
            get { return _selectedTarafMoghabel; }
            set { Set(ref _selectedTarafMoghabel, value); }
        }

        private List<SanadHa> _sanadHa;

        public List<SanadHa> SanadHa
        {
            get { return _sanadHa; }
            set { Set(ref _sanadHa, value); }
        }

        public FrooshgahRelayCommand SearchCommand { get; set; }
        private void SearchToAsnadTarafHesabAction(object obj)
        {
            // Without a chosen TarafHesab nothing is queried, and the previous SanadHa result
            // stays on screen.
            if (_selectedTarafMoghabel != null)
            {
                // An App.ShobehJari of -1 means no fixed current branch, so the branch picked on
                // screen is used, or -1 (all branches) when none is picked. Otherwise the user's
                // branch choice is ignored.
                SanadHa = ForooshgahContext.SanadHa(_selectedTarafMoghabel.ID, App.ShobehJari != -1
                                                                                ? App.ShobehJari
                                                                                : SelectedShobeh != null ? SelectedShobeh.ID : -1);
            }
        }

        private VahedSenfi selectedShobeh;

        public List<VahedSenfi> AllowedShoab
        {
            // Recomputed on every read.
            get { return PublicFunctions.GetAllowedShoab(); }
        }
        public VahedSenfi SelectedShobeh
        {
            get { return selectedShobeh; }
            set
            {
                Set(ref selectedShobeh, value);
                // Changing the branch reruns the search at once, which does nothing until a
                // TarafHesab is chosen.
                SearchToAsnadTarafHesabAction(null);
            }
        }
        public bool ShobehVisibility
        {
            // The branch picker shows only when branches are enabled in the config and no branch
            // is fixed by App.ShobehJari, the one case where SelectedShobeh affects the query.
            get { return ConfigHelper.GetShobeh() && App.ShobehJari == -1; }
        }
    }
}
