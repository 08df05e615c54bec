/*
 * No member has an explicit value, so each one's integer is its position.
 * KardexTedadiRialiKala_fromDate is 0 and each later member adds one, up to
 * TasviehFactorTarafHesab_shobehJariId at 24.
 */
namespace Forooshgah.Common
{
    public enum ReportVariables
    {
        //KardexTedadiRiali
        KardexTedadiRialiKala_fromDate,
        KardexTedadiRialiKala_toDate,
        KardexTedadiRialiKala_KalaName,
        KardexTedadiRialiKala_dorehMaliJariId,
        //MoroorGardeshMaliTarafHesab
        MoroorGardeshMaliTarafHesab_fromDate,
        MoroorGardeshMaliTarafHesab_toDate,
        MoroorGardeshMaliTarafHesab_tarafHesabId,
        MoroorGardeshMaliTarafHesab_shobehJariId,
        //MoroorGardeshMaliTarafHesabKhas
        MoroorGardeshMaliTarafHesabKhas_fromDate,
        MoroorGardeshMaliTarafHesabKhas_toDate,
        /// <summary>
        /// These two HesabBanki members sit inside the TarafHesabKhas group as values 10 and 11,
        /// which pushes MoroorGardeshMaliTarafHesabKhas_TarafHesabId to 12.
        /// </summary>
        MoroorGardeshMaliHesabBanki_fromDate,
        MoroorGardeshMaliHesabBanki_toDate,
        MoroorGardeshMaliTarafHesabKhas_TarafHesabId,
        //SoodZyan
        SoodZyan_SoodAmaliate,
        SoodZyan_SoodKhales,
        SoodZyan_SoodNakhales,

        SoodZyan_HazinehAmaliate,
        SoodZyan_KhalesForoosh,
        SoodZyan_NakhalesForoosh,

        SoodZyan_JamMaliatAvarez,
        SoodZyan_BahayeTamamShodehKalayeForooshRafteh,
        //TasviehFactorTarafHesab
        TasviehFactorTarafHesab_fromDate,
        TasviehFactorTarafHesab_toDate,
        TasviehFactorTarafHesab_tarafHesabId,
        TasviehFactorTarafHesab_shobehJariId,

    }
}
