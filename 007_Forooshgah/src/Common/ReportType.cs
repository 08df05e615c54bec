/*
 * Explicit values 0 through 5 fix each report kind's integer, and IPrintService.Print takes one of
 * them.
 */
namespace Forooshgah.Common
{
    public enum ReportType
    {
        KartextTedadiRiali = 0,
        MoroorGardeshMaliTarafHesab=1,
        TasviehFactorTarafHesab=2,
        MoroorGardeshMaliHesabBanki = 3,
        MoroorGardeshMaliTarafHesabKhas = 4,
        SoodZyan=5,
    }
}
