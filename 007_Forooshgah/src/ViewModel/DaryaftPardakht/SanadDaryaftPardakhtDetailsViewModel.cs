/*
 * Holds either a list of Sanad rows or a list of SanadDaryaftPardakht documents for a details
 * view, depending on which constructor is used. IsVisible or IsSanadVisible becomes true when its
 * list is non-empty, and IsFactor is set when the first element implements IFactor.
 */
namespace Forooshgah.ViewModel.DaryaftPardakht
{
    public class SanadDaryaftPardakhtDetailsViewModel : ViewModel
    {
        #region Properties
        public bool IsFactor { get; set; }
        public bool IsVisible { get; set; }

        public bool IsSanadVisible { get; set; }

        public Commons.Reactive.EList<Sanad> Radifha { get; set; }
        public Commons.Reactive.EList<SanadDaryaftPardakht> Sanadha { get; set; }

        public override bool HasPermission
        {
            get
            {
                return true;
            }
        }
        #endregion
        public SanadDaryaftPardakhtDetailsViewModel(Commons.Reactive.EList<Sanad> radifSanadHesabSandooghdarList)
        {
            Radifha = radifSanadHesabSandooghdarList;
            // A null list is accepted here and leaves both flags false.
            if (radifSanadHesabSandooghdarList != null)
            {
                IsVisible = radifSanadHesabSandooghdarList.Count > 0;
                if (radifSanadHesabSandooghdarList.Count > 0 && radifSanadHesabSandooghdarList[0] is IFactor)
                {
                    IsFactor = true;
                }
            }
            
        }

        public SanadDaryaftPardakhtDetailsViewModel(Commons.Reactive.EList<SanadDaryaftPardakht> radifSanadHesabSandooghdarList)
        {
            Sanadha = radifSanadHesabSandooghdarList;
            // This constructor reads Count directly, so the list must not be null. Only the first
            // element is checked for IFactor.
            if (radifSanadHesabSandooghdarList.Count > 0)
            {
                IsSanadVisible = Sanadha.Count > 0;
                if (radifSanadHesabSandooghdarList.Count > 0 && radifSanadHesabSandooghdarList[0] is IFactor)
                {
                    IsFactor = true;
                }
            }

        }


    }
}
