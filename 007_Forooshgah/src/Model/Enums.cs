/*
 * Enumerations of the model's kinds and states. Several carry alias names that share a value with
 * a main member, so an alias compares equal to its main member and a stored number maps back to
 * either name.
 */
namespace Forooshgah
{
    /// <summary>Kind of a document. Names used by different screens for the same kind share a value.</summary>
    public enum NoeSanad
    {
        /// <summary>
        /// Hame shares -1 with AnyType; both lie outside the positive document kinds below.
        /// </summary>
        AnyType = -1, Hame = -1,
        /// <summary>
        /// These four names share the value 1, so Enum.ToString on a sale may return any of them;
        /// compare values, not names.
        /// </summary>
        Foroosh = 1, FactorForoosh = 1, Forosh = 1, FactorForooshMoshtari = 1,
        Kharid = 2, FactorKharid = 2, FactorKharidAzForooshandeh = 2,
        BargashtAzForoosh = 3, FactorBargashtAzForosh = 3,
        OdatKharid = 4, MarjooeiKharid = 4, FactorEvaztKharid = 4,
        Sefaresh = 5, Sefareshat = 5, FactorForooshSefaresh = 5,
        HavalehAnbar = 6, KharidDakheli = 7, TadilMojoodi = 8, AnbarGardani = 9,
        Daryaft = 10, Pardakht = 11, DaryaftAtSanadForosh = 12, PardakhtAtSanadKharid = 13,
        TasviehHesabDaryaftPardakht = 14, TasviehHesabMoshtari = 15, TasviehHesabTamin = 16,
        KarbarDaryaftPool = 17, KarbarPardakhtPool = 18, EhtesabTanKhah = 19, Darayi = 20, Sarmaye = 21,
        Hazine = 22, Bardasht = 23, KharidAzBargashtAzForoosh = 24, SanadMali = 25
    }

    public enum NoeErtebatKartKhan { PortCom, TcpIp }
    public enum NoeKart { Melli, Mellat, Saderat, Saman, Parsian, Pasargad, EghtesadNovin, Ayandeh, BankSepeher, IranKish, KeshavarziMellat, KeshavarziSepah, Shahr }
    /// <summary>
    /// BiTakhfif is 0, the default; the Latin and Persian aliases map to Darsadi (1) and Mablaghi
    /// (2).
    /// </summary>
    public enum NoeTakhfif { BiTakhfif, Darsadi, Mablaghi, DarsadTakhfif = Darsadi, MablaghTakhfif = Mablaghi, درصدی = Darsadi, مبلغی = Mablaghi }
    /// <summary>
    /// Members start at 1, so the default 0 of a new variable matches no named member.
    /// </summary>
    public enum VazeyatTasvieh { Tasvieh = 1, BaghiMandeh = 2 }
    public enum NoeMarkaz { VirtualNode, DetailNode }
    public enum VaziatPardakht { Naghd, Aghsat }
    public enum Tabeiat { Irani, Khareji }
    public enum NoeSherkat { Sahami, MasooliatMahdood }
    public enum Jensiyat { Mard, Zan, آقا = Mard }
    public enum VazeyatSabtNamCodeEghtesadi { SabtNashodeh, SabtShodeh }
    /// <summary>How a receipt/payment row moves money.</summary>
    public enum NoeVajh { NaghdHesabSandoogh, TakhfifNaghdi, Kart, Chek, COA_PayDashts_DScrq }
}
