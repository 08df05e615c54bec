/*
 * Backs a dialog where the user ticks contacts from the full TarafHesabBirooni list and narrows it
 * with a text search. Pre-selected IDs are marked through each item's UIItem flag.
 * SelectedContacts is rebuilt from those flags at construction and whenever AddOrRemovePermissions
 * runs. ContactsCollectionView wraps the list's default WPF view and filters through
 * FilterCollection, and SearchText refreshes that view on every change. Both closing paths set
 * DialogResult to OK and raise RequestCloseDialog, after which the caller reads SelectedContacts.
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
    public class SelectContactsViewModel : ViewModel, IWindowsDialogViewModel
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
        /// Starts empty and stays empty when no IDs are passed and AddOrRemovePermissions is never
        /// called.
        /// </summary>
        public List<TarafHesabBirooni> SelectedContacts = new List<TarafHesabBirooni>();

        public SelectContactsViewModel(List<int> selectedcontactIDs)
        {
            _contactList = ForooshgahContext.DisposableTarafHesabBirooni.ToList();
            if (selectedcontactIDs.Count > 0)
            {
                // Select is used only for its side effect, and ToList forces the lazy query to
                // run; without it no UIItem would be set. For example, IDs [3, 7] set UIItem to
                // true on the items with ID 3 and 7, and an ID not found in the list is ignored.
                ContactList.Where(x => selectedcontactIDs.Contains(x.ID)).Select(x => x.UIItem = true).ToList();
                SelectedContacts = ContactList.Where(p => p.UIItem != null && (bool)p.UIItem).ToList();
            }

            // WPF keeps one default view per source list, so the Refresh in SearchText acts on
            // this same view and reapplies the filter.
            ContactsCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(ContactList);
            ContactsCollectionView.Filter = FilterCollection;
            CloseCommand = new FrooshgahRelayCommand(CloseWindowDialogAction);
            PressEnterCommand = new FrooshgahRelayCommand(PressEnterAction);
        }

        /// <summary>
        /// obj must be a TarafHesabBirooni; any other argument throws on the cast.
        /// </summary>
        private void PressEnterAction(object obj)
        {
            ((TarafHesabBirooni)obj).Save();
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

            // The match is case-sensitive, on PartialTitle or, when present, on the mobile
            // number's text. For example, search "12" keeps an item whose number text contains
            // "12" even if its title does not.
            return ((TarafHesabBirooni)item).PartialTitle.Contains(_searchText) || (((TarafHesabBirooni)item).TelephoneHamrah != null && ((TarafHesabBirooni)item).TelephoneHamrah.ToString().Contains(_searchText));
        }

        #region Properties

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                Set(ref _searchText, value, "SearchText");
                System.Windows.Data.CollectionViewSource.GetDefaultView(ContactList).Refresh();
            }
        }

        private CollectionView _contactsCollectionView;
        public CollectionView ContactsCollectionView
        {
            get { return _contactsCollectionView; }
            set
            {
                Set(ref _contactsCollectionView, value, "ContactsCollectionView");
            }
        }


        private List<TarafHesabBirooni> _contactList;
        public List<TarafHesabBirooni> ContactList
        {
            get { return _contactList; }
            set
            {
                Set(ref _contactList, value, "ContactList");
            }
        }
        #endregion

        public void AddOrRemovePermissions(object obj)
        {
            // A null UIItem counts as unselected; only items whose flag is true are kept, in list
            // order.
            SelectedContacts = ContactList.Where(p => p.UIItem != null && (bool)p.UIItem).ToList();
        }

        public void SelectContactsAction()
        {
            CloseWindowDialogAction();
        }

    }
}
