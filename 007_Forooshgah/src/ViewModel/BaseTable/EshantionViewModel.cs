/*
 * Builds a gift-item entry in a dialog: the user picks a Kala and enters a minimum invoice amount,
 * then the result goes out through a static event. A Kala can be chosen either from KalaList or
 * through a nested Kala list dialog. Confirming wraps both values in a new Eshantion, raises
 * EshantionSelected, and then asks the hosting window to close with OK.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Core;
using System.Windows;
using System.Windows.Forms;
using Screen = Mercury.Framework.Screen;



namespace Forooshgah.ViewModel.BaseTable
{
    class EshantionViewModel : Screen, IWindowsDialogViewModel
    {
        public override bool HasPermission => true;

        public KalaSearchViewModel KalaSearchViewModel { get; set; }
        
        public FrooshgahRelayCommand AddToListCommand { get; set; }
        public FrooshgahRelayCommand OpenKalaCommand { get; set; }

        /// <summary>
        /// Static, so every subscriber receives entries from any instance of this dialog.
        /// </summary>
        public static event Action<Eshantion> EshantionSelected;

        public EshantionViewModel()
        {
            AddToListCommand = new FrooshgahRelayCommand(AddToListAction);
            OpenKalaCommand = new FrooshgahRelayCommand(OpenKalaAction);

        }

        /// <summary>
        /// Only a dialog closed with OK and a non-null current row changes SelectedKala; otherwise
        /// the previous choice stays.
        /// </summary>
        void OpenKalaAction(object obj)
        {
            KalaListViewModel vm = new KalaListViewModel(false, 0) {IsDialog = true};
            if (new WindowDialogService().ShowDialog(vm.Title, vm) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            KalaList selectedItem = vm.CurrentItem;
            if (selectedItem != null)
            {
                // Reloads the entity by ID, because CurrentItem is a KalaList row rather than a
                // Kala.
                SelectedKala = ForooshgahContext.Kala.First(x => x.ID == selectedItem.ID);
            }
        }

        public ObservableCollection<Kala> KalaList
        {
            // Each read queries all Kala rows again and returns a new collection.
            get { return new ObservableCollection<Kala>(ForooshgahContext.Kala.ToList()); }
        }

        private Kala _selectedKala;
        public Kala SelectedKala
        {
            get { return _selectedKala; }
            set
            {
                Set(ref _selectedKala, value);
            }
        }


        private string _onvanKala;
        public string OnvanKala
        {
            get { return _onvanKala; }
            set
            {
                Set(ref _onvanKala, value);
            }
        }


        private decimal _azMablagh;
        public decimal AzMablagh
        {
            get { return _azMablagh; }
            set
            {
                Set(ref _azMablagh, value);
            }
        }

        public override string Title
        {
            get { return "تعریف کالای اشانتیون"; }
        }



        void AddToListAction(object obj)
        {
            // Any nonzero amount passes, negatives included; a zero amount or no Kala shows the
            // error instead.
            if (SelectedKala != null && AzMablagh != 0)
            {
                var eshantion = new Eshantion()
                {
                    AzMablaghFactor = AzMablagh,
                    KalayeEshantion = SelectedKala
                };
                EshantionSelected.Invoke(eshantion);
                // Closing follows the event, so subscribers handle the entry while the dialog is
                // still open.
                CloseDialogWithResult(DialogResult.OK);
                return;
            }
            PersianRadWindow.Error("لطفا اطلاعات مورد نیاز را وارد کنید!");

        }



        #region Dialog

        public event EventHandler RequestCloseDialog;

        public DialogResult DialogResult
        {
            get;
            set;
        }

        /// <summary>
        /// Sets DialogResult before raising the close request, so listeners that read it see the
        /// new value.
        /// </summary>
        protected void CloseDialogWithResult(DialogResult result)
        {
            this.DialogResult = result;

            this.OnRequestCloseDialog();
        }

        protected virtual void OnRequestCloseDialog()
        {
            if (RequestCloseDialog != null)
            {
                RequestCloseDialog(this, EventArgs.Empty);
            }
        }
        #endregion



    }
}
