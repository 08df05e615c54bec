/*
 * Maps each NoeSanad document kind to one of two payment directions, Daryaft or Pardakht, by
 * grouping cases in a switch. A kind that is not listed is not given a fallback direction; it
 * throws through ExceptionHelper.UnexpectedValue.
 */
using Mercury.Framework;

namespace Forooshgah.ViewModel.Common
{
  public static class NoeSanadExtensions
  {
    public static PaymentKind ToPaymentKind(this NoeSanad self)
    {
      switch (self)
      {
        case NoeSanad.Daryaft:
        case NoeSanad.KarbarDaryaftPool:
        case NoeSanad.EhtesabTanKhah:
        case NoeSanad.Darayi:
        case NoeSanad.Sarmaye:
        case NoeSanad.TasviehHesabMoshtari:
          return PaymentKind.Daryaft;
        case NoeSanad.Pardakht:
        case NoeSanad.KarbarPardakhtPool:
        case NoeSanad.Hazine:
        case NoeSanad.Bardasht:
        case NoeSanad.TasviehHesabTamin:
          return PaymentKind.Pardakht;
        default:
          throw ExceptionHelper.UnexpectedValue(self);
      }
    }
  }
}
