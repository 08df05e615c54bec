/*
 * Backs a quick-create dialog for a new Kala record. The constructor builds a non-service entity
 * with the given barcode, zero Mojoodi and the first VahedKala as its unit. Save copies derived
 * fields, validates and confirms the entity before closing. DialogResult is Yes only after a
 * successful save and Cancel on close. Until one of the commands runs it keeps the enum default,
 * None. Callers subscribe to RequestCloseDialog and then read DialogResult and CurrentKala.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Forooshgah.Helper;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Mercury.Framework;
using Telerik.Windows.Controls;

namespace Forooshgah.ViewModel.Dialog
{
    public class KalaQuickDialogViewModel : ViewModel, IWindowsDialogViewModel
    {
        public override bool HasPermission => true;
        #region Property

        private Kala _currentKala;
        private List<VahedKala> _vahedList;

        #endregion

        

        /// <summary>
        /// isForoosh is only stored and exposed. VahedList is read from ForooshgahContext once,
        /// here, so units added later do not appear in this dialog.
        /// </summary>
        public KalaQuickDialogViewModel(string barcode, bool isForoosh)
        {

            IsForoosh = isForoosh;

            SaveCommand = new FrooshgahRelayCommand(SaveQuickKalaAction);
            CloseCommand = new FrooshgahRelayCommand(CloseQuickKalaAction);
            VahedList =ForooshgahContext.VahedKala.ToList();
            var kalaEntity = new Kala()
                {
                    Khedmat = false
                };
            // Barcode, Mojoodi and Vahed are assigned after AfterCreation and Validate, so they
            // take precedence over any values those calls set.
            kalaEntity.AfterCreation();
            kalaEntity.Validate();
            kalaEntity.Barcode = barcode;
            kalaEntity.Mojoodi = 0;
            // With an empty unit list, Vahed stays unset, and SaveKala copies that unset unit into
            // VahedAnbar as well.
            if (VahedList.Count>0)
            {
                kalaEntity.Vahed = VahedList.FirstOrDefault();
            }

            
            
            CurrentKala = kalaEntity;

        }
        
        public bool IsForoosh { get; }
        public Kala CurrentKala
        {
            get => _currentKala;

            set => Set(ref _currentKala, value);
        }
        public List<VahedKala> VahedList
        {
            get => _vahedList;
            set { Set(ref _vahedList, value); }
        }

        #region close Command
        public FrooshgahRelayCommand CloseCommand { get; set; }
        #endregion

        void CloseQuickKalaAction(object obj)
        {
            this.DialogResult=DialogResult.Cancel;
            // Raises the event with null arguments rather than EventArgs.Empty, so handlers must
            // not rely on e.
            this.RequestCloseDialog?.Invoke(this,null);
        }
        #region save Command
        public FrooshgahRelayCommand SaveCommand { get; set; }
        #endregion
        void SaveQuickKalaAction(object obj)
        {
            if (SaveKala())
            {
                this.DialogResult = DialogResult.Yes;
                this.RequestCloseDialog?.Invoke(this, null);

            }
               
        }
        #region function 
        /// <summary>
        /// Returns false when there is no current Kala or when validation fails. On failure an
        /// error window is shown and the dialog stays open. VahedAnbar follows Vahed, and
        /// GheymatHamkar and GheymatOmdeh both follow GheymatForoosh. For example, a GheymatForoosh
        /// of 5000 gives 5000 for all three prices.
        /// </summary>
        bool SaveKala()
        {
            if (_currentKala!=null)
            {
                _currentKala.VahedAnbar = _currentKala.Vahed;
                _currentKala.GheymatHamkar = _currentKala.GheymatForoosh;
                _currentKala.GheymatOmdeh = _currentKala.GheymatForoosh;
                _currentKala.Gheymat4 = _currentKala.Gheymat4;
                _currentKala.Validate();
                if (_currentKala.IsValid)
                {
                    _currentKala.Confirm();
                    PersianRadWindow.SuccessfulSaveMessage();
                    return true;
                }
                else
                {
                    PersianRadWindow.SaveError(_currentKala);
                }
            }

            return false;
        }

        

       

        #endregion
        #region event
        public event EventHandler RequestCloseDialog;

        public DialogResult DialogResult { get; private set; }
        #endregion

        public bool Rahandazi => ForooshgahContext.Rahandazi;
    }
}
