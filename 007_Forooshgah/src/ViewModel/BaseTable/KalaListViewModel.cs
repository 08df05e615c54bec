using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using Forooshgah.Helper;
using Forooshgah.Resources;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Common;
using Forooshgah.ViewModel.Core;
using Forooshgah.ViewModel.Core.Behaviors;
using Forooshgah.ViewModel.Dialog;
using Mercury.Framework;
using NHibernate.Linq;

namespace Forooshgah.ViewModel.BaseTable
{
    class KalaListRepository : Repository<KalaList>
    {
        public override IQueryable<KalaList> Query() => SessionHandler.CurrentSession.Query<KalaList>();
    }

    /// <summary>
    /// List of the goods (or, with khedmat, of the services), of one goods group when
    /// goroohKalaId is not 0. As a dialog, choosing a row closes it with that row.
    /// </summary>
    internal sealed class KalaListViewModel : EntityListViewModel<KalaList>
    {
        readonly bool _khedmat;
        readonly int _goroohKalaId;
        PrintBarcodeService _printBarcodeService;

        public KalaListViewModel(bool khedmat, int goroohKalaId)
            : base(new KalaListRepository())
        {
            _khedmat = khedmat;
            _goroohKalaId = goroohKalaId;
            SendToScaleCommand = new FrooshgahRelayCommand(rows => SendToScale((IList)rows));
            PrintBarcodeCommand = new FrooshgahRelayCommand(rows => new WindowDialogService().ShowDialog("چاپ بارکد", PrintBarcode((IList)rows), true));
        }

        /// <summary>Sends the goods of the rows chosen in the list to the scale.</summary>
        public FrooshgahRelayCommand SendToScaleCommand { get; }

        /// <summary>Prints the barcode labels of the goods of the rows chosen in the list.</summary>
        public FrooshgahRelayCommand PrintBarcodeCommand { get; }

        public override bool HasPermission => PermissionHandler.HasPermission(Permissions.Kala);

        public override bool HasDeletePermission => PermissionHandler.HasPermission(Permissions.DeleteKala);

        public override bool CanNew => PermissionHandler.HasPermission(Permissions.NewKala);

        public override string Title => _khedmat ? "لیست خدمات" : "لیست کالاها";

        protected override SingleEntityViewModel<KalaList> CreateSingleEntityViewModel(int id) => new KalaViewModel(id, _khedmat);

        protected override Expression<Func<KalaList, bool>> GetFilterCondition()
        {
            var text = SearchText;
            var khedmat = _khedmat;
            var goroohKalaId = _goroohKalaId;
            return item => item.Khedmat == khedmat && (goroohKalaId == 0 || item.GoroohKala.ID == goroohKalaId) &&
                           (text == "" || item.Onvan.Contains(text) || item.Code.ToString().Contains(text) || item.Barcode == text);
        }

        /// <summary>The row double-clicked in the list: chosen in a dialog, opened otherwise.</summary>
        public void Select(KalaList item)
        {
            CurrentItem = item;
            Edit();
        }

        /// <summary>The goods of the rows chosen in the list.</summary>
        static List<Kala> Kalaha(IList rows)
        {
            var ids = rows.Cast<KalaList>().Select(r => r.ID).ToList();
            return ForooshgahContext.Kala.Where(k => ids.Contains(k.ID)).ToList();
        }

        /// <summary>
        /// Sends the goods (title, sale price, memory slot) to the network Radin scale the user's
        /// settings name; false when none is set or the scale refuses one.
        /// </summary>
        public bool SendToScale(IList rows)
        {
            RadinScaleSetting setting;
            using (var sh = new SessionHandler())
                setting = sh.Session.GetUserSettings<RadinScaleSetting>();
            var kalaha = new ObservableCollection<Kala>(Kalaha(rows));
            var sent = setting.Network && (setting.IsMKII
                ? RadinScaleMKII.GetInstance.SendKalasToScale(kalaha)
                : RadinScaleSingelton.GetInstance.SendKalasToScale(kalaha));
            if (sent)
                PersianRadWindow.Message("کالاها به ترازو ارسال شد");
            else
                PersianRadWindow.Error("کالاها به ترازو ارسال نشد");
            return sent;
        }

        /// <summary>The label print dialog of the goods; BarTender's engine starts when it is first asked for.</summary>
        public PrintBarcodeViewModel PrintBarcode(IList rows) =>
            new PrintBarcodeViewModel(_printBarcodeService ?? (_printBarcodeService = new PrintBarcodeService()), Kalaha(rows));

        public override ResourceManager ResourceManager => BaseTableLocalization.ResourceManager;

        public override ColumnData[] Columns => new ColumnData[]
            { nameof(KalaList.Code), nameof(KalaList.Onvan), nameof(KalaList.Barcode), nameof(KalaList.GheymatForoosh), nameof(KalaList.Mojoodi) };
    }

    /// <summary>
    /// Form of one good of the goods list. It edits the list's columns and stores them on the
    /// good itself (a new one for id 0).
    /// </summary>
    internal sealed class KalaViewModel : SingleEntityViewModel<KalaList>
    {
        readonly bool _khedmat;

        public KalaViewModel(int id, bool khedmat)
            : base(id, new KalaListRepository())
        {
            _khedmat = khedmat;
        }

        public override bool HasPermission => PermissionHandler.HasPermission(CurrentItem?.ID > 0 ? Permissions.EditKala : Permissions.NewKala);

        public override string Title => CurrentItemAvailable && CurrentItem.ID != 0 ? "کالا" : "کالای جدید";

        public override bool Save()
        {
            if (!CurrentItemAvailable || string.IsNullOrWhiteSpace(CurrentItem.Onvan))
            {
                PersianRadWindow.Error("عنوان کالا مشخص نشده است");
                return false;
            }
            var item = CurrentItem;
            var repository = new KalaRepository();
            var kala = item.ID == 0 ? repository.CreateNew() : repository.FindById(item.ID);
            kala.Khedmat = item.ID == 0 ? _khedmat : kala.Khedmat;
            kala.Onvan = item.Onvan;
            kala.Code = item.Code;
            kala.Barcode = item.Barcode;
            kala.GheymatForoosh = item.GheymatForoosh;
            kala.GoroohKala = item.GoroohKala;
            if (!repository.Save(kala))
            {
                PersianRadWindow.SaveError(kala);
                return false;
            }
            ForooshgahContext.EvictEntity(item);
            CurrentItem = Repository.FindById(kala.ID);
            PersianRadWindow.SuccessfulSaveMessage();
            return true;
        }

        protected override EntityListViewModel<KalaList> CreateListViewModel() => new KalaListViewModel(_khedmat, 0);
    }
}
