/*
 * Gathers Kala chosen through an AdvancedSearchViewModel into ListOfSelectedKala for one selected
 * Anbar. On save, each entry becomes a TadilMojoodiKala with its MojoodiJadid, and the batch is
 * passed to TadilMojoodiKala.Tadil with that Anbar. The search view model is created on the first
 * read of AdvancedSearchContent and is rescoped whenever SelectedAnbar changes. Both save and
 * cancel clear the list and close the tab through Messenger, after setting App.CurrentTabId to the
 * id recorded by CurrentTabId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Mercury.Framework;
using GalaSoft.MvvmLight.Messaging;
using Forooshgah.ElementsController;
using Forooshgah.Helper;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Setting;
using System.Collections.ObjectModel;

namespace Forooshgah.ViewModel.KharidForoosh
{
    class TadileMojoodiViewModel : ViewModel
    {
        /// <summary>
        /// The permission is checked again on every read rather than stored.
        /// </summary>
        public override bool HasPermission
        {
            get
            {
                return PermissionHandler.HasPermission(Permissions.TadileMojoodi);
            }
        }
        private bool isSodoorAvvalDorehAvailable;
        /// <summary>
        /// asnad.NoeSanad must have a value, because .Value throws on null. The default Anbar is
        /// written to the field directly, so no change notification is raised and no search
        /// rescoping happens; the search does not exist yet anyway.
        /// </summary>
        public TadileMojoodiViewModel(Asnad asnad)
        {
            isSodoorAvvalDorehAvailable = ForooshgahContext.SodoorAvvalDorehAvailable;
            if (this.ListOfSelectedKala == null)
            {
                this.ListOfSelectedKala = new ObservableCollection<KalaModel>();
            }
            _factorType = asnad.NoeSanad.Value;
            Forooshgah.Common.HelpIndexing.Index = Forooshgah.Common.HelpIndedx.TadileMojoodi;
            this.selectedAnbar = PublicFunctions.GetDefaultAnbar();
            this.SaveTadileMojoodiCommand =
                new FrooshgahRelayCommand(SaveTadileMojoodiAction);
            this.CancelTadileMojoodiCommand =
                new FrooshgahRelayCommand(CancelTadileMojoodiAction);
            DeleteFactorCommand = new FrooshgahRelayCommand<KalaModel>(DeleteFactorAction);
        }

        /// <summary>
        /// Any pending grid edit is committed first. The edit is cancelled when the Kala has no
        /// SerialHayeMojood in the selected Anbar, or when an edit is still uncommitted. The item
        /// is then removed only if it is in the list.
        /// </summary>
        private void DeleteFactorAction(KalaModel selectedKala)
        {
            ControlManager.CheckTryToCommit();
            if (selectedKala.NewKala.SerialHayeMojood == null || selectedKala.NewKala.SerialHayeMojood.Count(s => s.AnbarID == this.selectedAnbar.ID) == 0 || (ControlManager.IsEdit && !ControlManager.IsCommited))
            {
                ControlManager.CancelEdit();
            }

            if (this.ListOfSelectedKala.Count > 0)
            {
                if (this.ListOfSelectedKala.Contains(selectedKala))
                {
                    this.ListOfSelectedKala.Remove(selectedKala);
                }
            }

        }

        int CurrentPageId = 0;
        public override int CurrentTabId(int id)
        {
            this.CurrentPageId = id;
            return base.CurrentTabId(id);
        }

        /// <summary>
        /// LsTadileMojoodi is rebuilt from scratch on every call, so repeated saves never duplicate
        /// entries. With no selected Kala, only a message is shown, nothing is stored and the tab
        /// stays open.
        /// </summary>
        [KeyMapping(Key.S, ModifierKeys.Control)]
        public void SaveTadileMojoodiAction(object obj = null)
        {
            if (this.LsTadileMojoodi == null)
            {
                this.LsTadileMojoodi = new List<TadilMojoodiKala>();
            }
            else
            {
                this.lsTadileMojoodi.Clear();
            }
            foreach (var selectedKala in this.ListOfSelectedKala)
            {
                var item = new TadilMojoodiKala();
                // The adjustment entry takes its ID from the Kala's ID.
                item.ID = selectedKala.NewKala.ID;
                item.Kala = selectedKala.NewKala;
                item.MeghdarJadid = selectedKala.MojoodiJadid;
                this.LsTadileMojoodi.Add(item);
            }
            if (this.LsTadileMojoodi.Count > 0)
            {
                TadilMojoodiKala.Tadil(this.LsTadileMojoodi, this.selectedAnbar);
                this.ListOfSelectedKala.Clear();
                App.CurrentTabId = this.CurrentPageId;
                Messenger.Default.Send(Messages.CloseCurrent);


            }
            else
            {
                PersianRadWindow.Message( "کالایی جهت تعدیل موجودی ثبت نشد.");
            }
        }

        /// <summary>
        /// Discards the selection without storing anything and closes this tab.
        /// </summary>
        private void CancelTadileMojoodiAction(object obj = null)
        {
            this.ListOfSelectedKala.Clear();
            App.CurrentTabId = this.CurrentPageId;
            Messenger.Default.Send(Messages.CloseCurrent);
        }

        /// <summary>
        /// While the cached value is unset, every read opens a session and returns the
        /// GeneralSettings value.
        /// </summary>
        private bool? _showPictureWithKala = null;
        public bool ShowPictureWithKala
        {
            get
            {
                if (!_showPictureWithKala.HasValue)
                {
                    using (var sessionHandler = new SessionHandler())
                    {
                        return sessionHandler.Session.GetSettings<GeneralSettings>().ShowPictureWithKala;

                    }
                }
                return _showPictureWithKala.Value;
            }
        }
        Anbar selectedAnbar;
        private readonly NoeSanad _factorType;

        public bool IsChandAnbareh
        {
            get
            {
                return ConfigHelper.GetChandAnbareh();
            }
        }
        public List<Anbar> AnbarList
        {
            get
            {
                return PublicFunctions.GetAllowedAnbars();
            }
        }
        /// <summary>
        /// The search is rescoped only if it has already been created; otherwise it uses the
        /// current Anbar when first built. Setting null would fail at SelectedAnbar.ID.
        /// </summary>
        public Anbar SelectedAnbar
        {
            get { return selectedAnbar; }
            set
            {
                Set(ref selectedAnbar, value, "SelectedAnbar");
                if (this._advancedSearchContent != null)
                {
                    this._advancedSearchContent.SetAnbarId(SelectedAnbar.ID);
                }
            }
        }
        public FrooshgahRelayCommand SaveTadileMojoodiCommand { get; set; }
        public FrooshgahRelayCommand CancelTadileMojoodiCommand { get; set; }
        public FrooshgahRelayCommand<KalaModel> DeleteFactorCommand { get; set; }
        AdvancedSearchViewModel _advancedSearchContent;
        /// <summary>
        /// Created on first read with whatever selectedAnbar holds at that moment; GetKala is
        /// attached once, at creation.
        /// </summary>
        public AdvancedSearchViewModel AdvancedSearchContent
        {
            get
            {
                if (this._advancedSearchContent == null)
                {

                    this._advancedSearchContent = new AdvancedSearchViewModel(this._factorType, selectedAnbar.ID);
                    this._advancedSearchContent.KalaSelected += GetKala;

                }
                return this._advancedSearchContent;
            }
        }
        public bool IsCarFactor
        {
            get
            {
                return ConfigHelper.GetAppType() == ConfigHelper.AppType.Car;
            }
        }

        QuickKalaViewModel _QuickKalaViewModel;

        public QuickKalaViewModel QuickKalaViewModel
        {
            get
            {
                return _QuickKalaViewModel;
            }
        }

        private ObservableCollection<KalaModel> listOfSelectedKala;

        public ObservableCollection<KalaModel> ListOfSelectedKala
        {
            get { return listOfSelectedKala; }
            set { Set(ref listOfSelectedKala, value, "ListOfSelectedKala"); }
        }

        /// <summary>
        /// The Kala's Mojoodi is refreshed from the matching MojoodiAnbar row whenever one exists.
        /// A KalaModel is added only when no entry with the same Kala ID is present, so picking a
        /// Kala twice keeps a single entry.
        /// </summary>
        void GetKala(Kala kala, decimal meghdar)
        {

            var filteredKalaList = ListOfSelectedKala.Where(x => x.NewKala.ID == kala.ID);
            MojoodiAnbar mojpdiKala = ForooshgahContext.MojoodijAnbar.FirstOrDefault(ma => ma.Anbar == SelectedAnbar && ma.Kala == kala);
            if (mojpdiKala != null)
            {
                kala.Mojoodi = mojpdiKala.Mojoodi;
            }
            if (filteredKalaList.Count() <= 0)
            {
                var newKalaModel = new KalaModel { NewKala = kala };
                ListOfSelectedKala.Add(newKalaModel);
            }
        }

        List<TadilMojoodiKala> lsTadileMojoodi;

        public List<TadilMojoodiKala> LsTadileMojoodi
        {
            get { return lsTadileMojoodi; }
            set { Set(ref lsTadileMojoodi, value, "LsTadileMojoodi"); }
        }

        /// <summary>
        /// Reloads the menu under the same period flag as SanadAnbarViewModel and never blocks
        /// closing.
        /// </summary>
        public override bool Closing()
        {
            if (isSodoorAvvalDorehAvailable)
                Messenger.Default.Send(Messages.ReloadMenu);
            return true;
        }
    }
}
