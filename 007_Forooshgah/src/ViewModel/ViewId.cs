/*
 * Names each screen with an integer taken from its position, since no member has an explicit
 * value. The 120 members run from 0 to 119, and blank lines only group them without affecting any
 * number.
 */
namespace Forooshgah.ViewModel
{
   public enum ViewId
   {
        /// <summary>
        /// NewFactorForoosh is 0 and each member adds one. Inserting, removing or reordering any
        /// member therefore renumbers every member after it, and any stored integer would then
        /// point to a different screen.
        /// </summary>
        NewFactorForoosh,
        FactorForooshList,
        NewFactorKharid,
        FactorKharidList,
        NewBargashtAzForoosh,
        BargashtAzForooshList,
        NewOdatKharid,
        OdatKharidList,
        SanadAnbar,
        SanadAnbarList,
        TasviehTarafHesab,
        TasviehTarafHesabList,
        BankBeSandooghList,
        HesabBeHesabList,
        SandooghBeBankList,
        SharjSandooghList,
        PardakhtBeMoshtariList,
        PardakhtBeTaminKonandehList,
        PardakhtBeSayerList,
        DaryaftAzMoshtariList,
        DaryaftAzTaminKonandehList,
        DaryaftAzSayerList,
        TasviehHesabSandooghdar,
        TasviehHesabSandooghdarList,
        BankBeSandoogh,
        HesabBeHesab,
        SandooghBeBank,
        SharjSandoogh,
        PardakhtBeMoshtari,
        PardakhtBeTaminKonandeh,
        PardakhtBeSayer,
        DaryaftAzMoshtari,
        DaryaftAzTaminKonandeh,
        DaryaftAzSayer,
        EnteghalList,
        CheckManagement,
        RaasgiriCheck,
        Kala,
        GoroohKala,
        VahedKala,
        TarafHesab,
        GoroohTarafHesab,
        Bank,
        HesabBanki,
        JashnvarehList,
        Takhfif,
        NoeDaryaftPardakht,
        DastehDaryaftPardakht,
        NewKala,
        NewGoroohKala,
        NewVahedKala,
        NewTarafHesab,
        NewGoroohTarafHesab,
        NewBank,
        NewHesabBanki,
        NewTakhfif,
        NewJashnvareh,
        NewNoeDaryaftPardakht,
        NewDastehDaryaftPardakht,
        GozareshFasli,
        GozareshFasliList,
        GozareshMojoodiKala,
        AsnadTarafHesab,
        AnbarGardani,
        Poorsant,
        MinMaxKala,
        ForooshNarafteHa,
        SoodFactor,
        SoodTarafHesab,
        SoodKala,
        SanadHa,
        TasviehFactorTarafHesab,
        TasviehBeTafkikKalaReport,
        MoroorGardeshMaliTarafHesab,
        MoroorGardeshMaliHesabBanki,
        MoroorGardeshMaliSandooghdar,
        KardexTedadiKala,
        KardexTedadiRialiKala,
        /// <summary>
        /// This member closes the first unbroken run at value 78.
        /// </summary>
        AsnadAnbarListReport,

        /// <summary>
        /// Dashboard takes 79 despite the blank line, and the group runs through
        /// CheckSarresidShodeh at 90.
        /// </summary>
        Dashboard,
        Setting,
        ChangePassword,
        User,
        SMERole,
        BackupRestore,
        UpdateSoftware,
        UpdateDatabase,
        DorehMali,
        CustomizeFactorForoosh,
        FactorMoalagh,
        CheckSarresidShodeh,

        NewSefaresh,
        SefareshList,

        /// <summary>
        /// MojoodiKala is 93, and this group runs through NewArz at 103.
        /// </summary>
        MojoodiKala,
        BedehkaranListReport,
        BestankaranListReport,
        MoshtarianEtebariListReport,
        FactorForooshEtebariListReport,
        TadileMojoodi,
        SefareshPointReport,
        TarazMaliTarafHesab,
        SendInformation,
        Arz,
        NewArz,

        NewSMERole,
        AnbarList,
        NewAnbar,
        HavalehEnteghal,

        /// <summary>
        /// HazinehDaramad is 108, and this group runs through ChangeKalaPrice at 111.
        /// </summary>
        HazinehDaramad,
        ForooshReport,
        ForooshgahReport,
        ChangeKalaPrice,

        SoodZyan,
        SamanehMoadian,
        AsnadMali,
        SanadMali,
        HesabMoeinList,
        NewShobeh,
        ShoabList,
        /// <summary>
        /// SendSMS is the last member, at 119. Adding new members after it leaves every earlier
        /// value unchanged.
        /// </summary>
        SendSMS
    }
}
