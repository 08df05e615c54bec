/*
 * Keeps the payment rows of one receipt or payment and the totals derived from them: JamMablagh
 * sums the rows and Mandeh subtracts that sum from TotalRemain. Any change to the list, a replaced
 * list or a new TotalRemain raises both totals so bound views refresh. The commands add cash,
 * deposit and discount rows, and the Kart part adds card rows, all through Add, which drops rows
 * of zero or negative amount.
 */
using System.Linq;
using Commons.Reactive;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Forooshgah.ViewModel.Dialog;

namespace Forooshgah.ViewModel.Common
{
    /// <summary>
    /// The receipt or payment rows (cash, card, bank deposit, cash discount) entered against an
    /// amount due; TotalRemain is that amount and Mandeh what the rows leave of it.
    /// </summary>
    public partial class PaymentListViewModel : ViewModel
    {
        EList<RadifSanadDaryaftPardakht> _radifSanadDaryaftPardakhtList;
        decimal _totalRemain;
        bool _isChekHayeNazdSandooghEnabled;

        public override bool HasPermission => true;

        public PaymentListViewModel(EList<RadifSanadDaryaftPardakht> radifSanadDaryaftPardakhtList, PaymentKind paymentKind, bool edit = false)
        {
            PaymentKind = paymentKind;
            Edit = edit;
            RadifSanadDaryaftPardakhtList = radifSanadDaryaftPardakhtList;
            // A cash row takes the whole of what remains; when Mandeh is zero or negative, Add
            // drops it.
            NaghdCommand = new FrooshgahRelayCommand(obj => Add(new Naghdi { Mablagh = Mandeh }));
            VarizCommand = new FrooshgahRelayCommand(VarizAction);
            TakhfifNaghdiCommand = new FrooshgahRelayCommand(TakhfifNaghdiAction);
            // Removing a row raises ListChanged, which refreshes both totals.
            DeleteCommand = new FrooshgahRelayCommand<RadifSanadDaryaftPardakht>(radif => RadifSanadDaryaftPardakhtList.Remove(radif));
        }

        public PaymentKind PaymentKind { get; }

        public bool Edit { get; }

        /// <summary>Whether cheques held in the cash box may be paid out.</summary>
        public bool IsChekHayeNazdSandooghEnabled
        {
            get { return _isChekHayeNazdSandooghEnabled; }
            set { Set(ref _isChekHayeNazdSandooghEnabled, value); }
        }

        public EList<RadifSanadDaryaftPardakht> RadifSanadDaryaftPardakhtList
        {
            get { return _radifSanadDaryaftPardakhtList; }
            set
            {
                // The old list is unhooked before the swap, so edits to a list no longer shown
                // stop changing these totals.
                if (_radifSanadDaryaftPardakhtList != null)
                    _radifSanadDaryaftPardakhtList.ListChanged -= RadifSanadDaryaftPardakhtList_ListChanged;
                Set(ref _radifSanadDaryaftPardakhtList, value);
                if (value != null)
                    value.ListChanged += RadifSanadDaryaftPardakhtList_ListChanged;
                RaiseTotals();
            }
        }

        void RadifSanadDaryaftPardakhtList_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e) => RaiseTotals();

        void RaiseTotals()
        {
            RaisePropertyChanged(nameof(JamMablagh));
            RaisePropertyChanged(nameof(Mandeh));
        }

        /// <summary>The amount due.</summary>
        public decimal TotalRemain
        {
            get { return _totalRemain; }
            set
            {
                Set(ref _totalRemain, value);
                RaiseTotals();
            }
        }

        public decimal JamMablagh => RadifSanadDaryaftPardakhtList?.Sum(radif => radif.Mablagh) ?? 0;

        /// <summary>
        /// For example, TotalRemain 1,000 with rows of 300 and 200 gives JamMablagh 500 and Mandeh
        /// 500; rows above the amount due make it negative.
        /// </summary>
        public decimal Mandeh => TotalRemain - JamMablagh;

        public FrooshgahRelayCommand NaghdCommand { get; set; }
        public FrooshgahRelayCommand VarizCommand { get; set; }
        public FrooshgahRelayCommand TakhfifNaghdiCommand { get; set; }
        public FrooshgahRelayCommand<RadifSanadDaryaftPardakht> DeleteCommand { get; set; }

        /// <summary>Adds a row with an amount above zero.</summary>
        public void Add(RadifSanadDaryaftPardakht radif)
        {
            if (radif.Mablagh > 0)
                RadifSanadDaryaftPardakhtList.Add(radif);
        }

        void VarizAction(object obj)
        {
            // The deposit dialog starts from the current remainder, and its row is added only when
            // the dialog closes with OK.
            var viewModel = new ElamiehVarizInFactorViewModel(null, Mandeh);
            if (new WindowDialogService().ShowDialog("اعلامیه واریز", viewModel) == System.Windows.Forms.DialogResult.OK)
                Add(viewModel.CurrentElamiehVariz);
        }

        void TakhfifNaghdiAction(object obj)
        {
            // Unlike the deposit dialog, the discount dialog starts at zero.
            var viewModel = new TakhfifNaghdiInFactorViewModel(null, 0);
            if (new WindowDialogService().ShowDialog("تخفیف نقدی", viewModel) == System.Windows.Forms.DialogResult.OK)
                Add(viewModel.CurrentTakhfifNaghdi);
        }
    }
}
