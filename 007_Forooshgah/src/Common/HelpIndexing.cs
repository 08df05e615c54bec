namespace Forooshgah.Common
{
    /// <summary>Topics of the help file; the main window opens "&lt;value&gt;.htm" of the current one.</summary>
    public enum HelpIndedx
    {
        Anbar = 1,
        AsnadAnbarReport,
        EftetaheAnbar,
        HazinehDaramad,
        KasriAnbarGardani,
        ListBedehkaran,
        ListBestankaran,
        ListFactorBargashtAzForoosh,
        ListFactorForoosh,
        ListFactorKharid,
        ListSMERole,
        ListSefareshha,
        MasrafDakheli,
        ModiriateAnbar,
        MoroorGardeshMaliTarafhesab,
        SarakAnbarDari,
        SefareshPointKala,
        TadileMojoodi,
        TagheereKalamehOboor,
        Zayeat,
        listFactorMarjooieKharid,
        poorsant
    }

    /// <summary>The help topic of the screen the user is on; each screen sets it when it opens.</summary>
    public static class HelpIndexing
    {
        public static HelpIndedx Index { get; set; }
    }
}
