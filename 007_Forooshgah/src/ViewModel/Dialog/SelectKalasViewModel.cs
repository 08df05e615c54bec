/*
 * Backs a dialog where the user ticks goods from the full Kala list, with a search over title and
 * code. Incoming IDs mark items through UIItem, and SelectedKalas is rebuilt from those flags at
 * construction and on AddOrRemovePermissions. KalaCollectionView is the list's default WPF view
 * with FilterCollection attached, and SearchText refreshes it on each change. Both closing paths
 * report OK and raise RequestCloseDialog. IsMahak is passed in by the caller and exposed for
 * binding only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Forms;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;

namespace Forooshgah.ViewModel.Dialog
{
    class SelectKalasViewModel : ViewModel, IWindowsDialogViewModel
    {
        #region Properties

        public override bool HasPermission => true;

        #endregion


        #region Data Members
        public DialogResult DialogResult { get; private set; }

        public event EventHandler RequestCloseDialog;
        public FrooshgahRelayCommand CloseCommand { get; set; }
        public FrooshgahRelayCommand PressEnterCommand { get; set; }
        #endregion

        /// <summary>
        /// Empty until IDs are passed or AddOrRemovePermissions runs.
        /// </summary>
        public List<Kala> SelectedKalas = new List<Kala>();

        public SelectKalasViewModel(List<int> selectedKalaIDs, bool isMahak)
        {
            _kalaList = ForooshgahContext.DisposableKala.ToList();
            // Stored and raised for binding; nothing else in this class reads it.
            IsMahak = isMahak;
            if (selectedKalaIDs.Count > 0)
            {
                // ToList forces the lazy Select, so its assignment to UIItem actually runs on each
                // matching item; IDs that match no item are skipped.
                KalaList.Where(x => selectedKalaIDs.Contains(x.ID)).Select(x => x.UIItem = true).ToList();
                SelectedKalas = KalaList.Where(p => p.UIItem != null && (bool)p.UIItem).ToList();
            }

            // This is the same default view that SearchText later refreshes, so the filter is
            // reapplied on every search change.
            KalaCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(KalaList);
            KalaCollectionView.Filter = FilterCollection;
            CloseCommand = new FrooshgahRelayCommand(CloseWindowDialogAction);
            PressEnterCommand = new FrooshgahRelayCommand(PressEnterAction);
        }

        /// <summary>
        /// obj must be a Kala, otherwise the cast throws.
        /// </summary>
        private void PressEnterAction(object obj)
        {
            ((Kala)obj).Save();
        }

        private void CloseWindowDialogAction(object obj = null)
        {
            DialogResult = DialogResult.OK;
            RequestCloseDialog?.Invoke(this, null);
        }

        private bool FilterCollection(object item)
        {
            if (string.IsNullOrEmpty(_searchText))
            {
                return true;
            }

            // A title match wins; only when Onvan lacks the text is the string form of Code
            // checked. For example, search "15": Onvan "Bolt" fails, Code 1500 gives "1500", which
            // contains "15", so the item is shown.
            if (((Kala)item).Onvan.Contains(_searchText) == false)
            {
                return ((Kala)item).Code.ToString().Contains(_searchText);
            }

            return true;
        }

        #region Properties

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                Set(ref _searchText, value, "SearchText");
                System.Windows.Data.CollectionViewSource.GetDefaultView(KalaList).Refresh();
            }
        }

        private CollectionView _kalaCollectionView;
        public CollectionView KalaCollectionView
        {
            get { return _kalaCollectionView; }
            set
            {
                Set(ref _kalaCollectionView, value, "KalaCollectionView");
            }
        }

        private bool _isMahak;
        public bool IsMahak
        {
            get { return _isMahak; }
            set
            {
                Set(ref _isMahak, value, "IsMahak");
            }
        }

        private List<Kala> _kalaList;
        public List<Kala> KalaList
        {
            get { return _kalaList; }
            set
            {
                Set(ref _kalaList, value, "KalaList");
            }
        }
        #endregion

        public void AddOrRemovePermissions(object obj)
        {
            // Items with a null UIItem are treated as unselected; the result keeps list order.
            SelectedKalas = KalaList.Where(p => p.UIItem != null && (bool)p.UIItem).ToList();
        }

        /// <summary>
        /// Closes with OK, the same as CloseCommand; the caller then reads SelectedKalas as last
        /// rebuilt.
        /// </summary>
        public void SelectKalasAction()
        {
            CloseWindowDialogAction();
        }

    }
}
