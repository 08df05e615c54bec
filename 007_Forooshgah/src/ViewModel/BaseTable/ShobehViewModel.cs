/*
 * Edits one VahedSenfi record. It loads the record with its Shahr eagerly fetched, drives three
 * cascading lookups (Keshvar, Ostan, Shahr) through selection-changed commands, and lets the user
 * attach or clear a JPEG Logo. Each lookup change queries ForooshgahContext and replaces the
 * dependent list, which the Set calls publish to bindings. Permissions follow ShoabListViewModel,
 * with editing limited to IsSarparast users, and Save trims TaxTissToken before handing off to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Arvin.Model;
using Commons.Reactive;
using Mercury.Framework;
using Forooshgah.Helper;
using Forooshgah.Properties;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Core;
using NHibernate.Linq;

namespace Forooshgah.ViewModel.BaseTable
{
    internal sealed class ShobehViewModel : SingleEntityViewModel<VahedSenfi>
    {
        private EList<Keshvar> _keshvarList;
        private EList<Ostan> _ostanList;
        private EList<Shahr> _shahrList;
        private List<EdarehKolOmoorMaliati> _edarehKolOmoorMaliatiList;

        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.NewShobeh);
        public FrooshgahRelayCommand AddNeshanTejariCommand { get; set; }
        public FrooshgahRelayCommand DeleteNeshanTejariCommand { get; set; }

        public ShobehViewModel(int id)
            : base(id, new VahedSenfiRepository())
        {
            // An existing record is re-read with Fetch so its Shahr loads in the same query; for
            // id 0, the item the base constructor assigned is kept.
            CurrentItem = id > 0 ? ForooshgahContext.VahedSenfi.Where(v => v.ID == id).Fetch(x => x.Shahr).SingleOrDefault() : CurrentItem;
            // Pre-filling OstanList and ShahrList from the stored Keshvar and Ostan lets the
            // dependent lists show the saved choices. A new record starts with both lists unset.
            if (id > 0)
            {
                if (CurrentItem.Keshvar != null)
                {
                    KeshvarSelectionChangedAction(CurrentItem.Keshvar);
                }
                if (CurrentItem.Ostan != null)
                {
                    OstanSelectionChangedAction(CurrentItem.Ostan);
                }
            }

            KeshvarSelectionChangedCommand = new FrooshgahRelayCommand<Keshvar>(KeshvarSelectionChangedAction);
            OstanSelectionChangedCommand = new FrooshgahRelayCommand<Ostan>(OstanSelectionChangedAction);
            AddNeshanTejariCommand = new FrooshgahRelayCommand(AddNeshanTejariAction);
            DeleteNeshanTejariCommand = new FrooshgahRelayCommand(DeleteNeshanTejariAction);

            // Both lookups load their whole tables once for each view model instance.
            KeshvarList = ForooshgahContext.Keshvar.ToEList();
            EdarehKolOmoorMaliatiList = ForooshgahContext.EdarehKolOmoorMaliati.ToList();
        }

        private void DeleteNeshanTejariAction(object obj)
        {
            CurrentItem.Logo = null;
        }

        private void AddNeshanTejariAction(object obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files | *.jpg";
            openFileDialog.ShowDialog();
            // A cancelled dialog leaves FileName empty, which ends the action before any image is
            // read.
            if (string.IsNullOrEmpty(openFileDialog.FileName))
                return;
            var bi3 = new BitmapImage(new Uri(openFileDialog.FileName));


            byte[] val;
            // The chosen file is decoded and re-encoded as JPEG in memory, so Logo holds JPEG
            // encoder output whatever file was loaded.
            JpegBitmapEncoder jpgE = new JpegBitmapEncoder();
            jpgE.Frames.Add(BitmapFrame.Create(bi3));
            using (var ms = new MemoryStream())
            {
                jpgE.Save(ms);
                val = ms.ToArray();
            }

            CurrentItem.Logo = val;


            if (Directory.Exists(FactorService.ReportFolder))
                Directory.Delete(FactorService.ReportFolder, true);
        }

        public override bool Save()
        {
            // Surrounding whitespace is stripped from TaxTissToken before saving; a null token
            // stays null, and the base Save result is returned unchanged.
            if (CurrentItem.TaxTissToken != null) CurrentItem.TaxTissToken = CurrentItem.TaxTissToken.Trim();
            return base.Save();
        }

        public void Delete()
        {
            base.Delete();
        }

        public override bool CanDelete
        {
            get
            {
                // Same rule as the list view: an ID of 1 or below, the flag off, or a user who is
                // not IsSarparast blocks deletion.
                if (CurrentItem.ID <= 1 || !ConfigHelper.GetShobeh() ||
                        !((TarafHesab)ForooshgahContext.LoggedInSandooghdar).IsSarparast)
                    return false;
                return true;
            }
        }

        public override bool CanNew
        {
            get
            {
                if (!ConfigHelper.GetShobeh() ||
                    !((TarafHesab)ForooshgahContext.LoggedInSandooghdar).IsSarparast)
                    return false;
                return true;
            }
        }

        public override bool CanEdit
        {
            get
            {
                // Editing depends only on IsSarparast, not on the GetShobeh flag that also gates
                // CanNew and CanDelete.
                if (!((TarafHesab)ForooshgahContext.LoggedInSandooghdar).IsSarparast)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Shows the new-item title when no item is available or its ID is still 0.
        /// </summary>
        public override string Title => CurrentItemAvailable && CurrentItem.ID != 0 ? "شعبه" : "شعبه جدید";

        protected override EntityListViewModel<VahedSenfi> CreateListViewModel()
        {
            return new ShoabListViewModel();
        }

        /// <summary>
        /// Enum-backed lookups are rebuilt from EnumEx.GetValues on every get.
        /// </summary>
        public NoeSherkat[] NoeSherkatList => EnumEx.GetValues<NoeSherkat>();
        public EList<Keshvar> KeshvarList
        {
            get { return _keshvarList; }
            set { Set(ref _keshvarList, value); }
        }
        public EList<Ostan> OstanList
        {
            get { return _ostanList; }
            set { Set(ref _ostanList, value); }
        }
        public EList<Shahr> ShahrList
        {
            get { return _shahrList; }
            set { Set(ref _shahrList, value); }
        }

        #region Keshvar_Ostan_Shahr

        public FrooshgahRelayCommand<Keshvar> KeshvarSelectionChangedCommand { get; set; }
        private void KeshvarSelectionChangedAction(Keshvar selectedKeshvar)
        {
            // A null selection leaves OstanList as it is. Otherwise the list is replaced by the
            // Ostan rows whose KeshvarID matches, and ShahrList is left untouched here.
            if (selectedKeshvar != null)
            {
                OstanList =
                    ForooshgahContext.Ostan.Where(ostan => ostan.KeshvarID == selectedKeshvar.ID).ToEList();
            }
        }

        public FrooshgahRelayCommand<Ostan> OstanSelectionChangedCommand { get; set; }
        private void OstanSelectionChangedAction(Ostan selectedOstan)
        {
            // Likewise, a null Ostan keeps ShahrList as it is; otherwise it becomes the Shahr rows
            // with a matching OstanID.
            if (selectedOstan != null)
            {
                ShahrList = ForooshgahContext.Shahr.Where(shahr => shahr.OstanID == selectedOstan.ID).ToEList();
            }
        }

        #endregion

        public List<EdarehKolOmoorMaliati> EdarehKolOmoorMaliatiList
        {
            get { return _edarehKolOmoorMaliatiList; }
            set { Set(ref _edarehKolOmoorMaliatiList, value); }
        }

        public VazeyatSabtNamCodeEghtesadi[] VazeyatSabtNamCodeEghtesadiList
        {
            get { return EnumEx.GetValues<VazeyatSabtNamCodeEghtesadi>(); }
        }

        public Tabeiat[] TabeiatList
        {
            get { return EnumEx.GetValues<Tabeiat>(); }
        }
    }
}
