/*
 * Holds one flat, mutable record made only of auto-properties: int and long keys, decimal amounts
 * and free-text strings. It has no logic, validation or computed members, so every total it
 * carries must be set from outside.
 */
namespace Forooshgah.Service
{
    /// <summary>
    /// As a struct it is copied on assignment and when passed by value, so changing a property on a
    /// copy leaves the original unchanged. In default(FactorData) every string is null and every
    /// number is 0.
    /// </summary>
    public struct FactorData
    {
        public int Radif { get; set; }
        public int ID { get; set; }
        public int ShomarehSanad { get; set; }
        public string ShomarehMaliati { get; set; }
        public string Biroonbar { get; set; }
        public string NamSandooghdar { get; set; }
        public string TarikhShamsi { get; set; }
        /// <summary>
        /// A long, unlike the int keys here, so codes beyond int.MaxValue fit.
        /// </summary>
        public long CodeKala { get; set; }
        public string OnvanKala { get; set; }
        public decimal Meghdar { get; set; }
        public decimal BahayeVahed { get; set; }
        public decimal BahayeVahedAddi { get; set; }
        public string Takhfif { get; set; }
        public decimal BahayeKol { get; set; }
        public decimal BahayeKolAddi { get; set; }
        public decimal JamMaliatVaAvarez { get; set; }
        public decimal BahayeKolBaEzafatVaKosoor { get; set; }
        public decimal JamTakhfif { get; set; }
        public decimal KhordehPool { get; set; }
        public decimal MablaghTasvieh { get; set; }
        public string SarJamBeHarf { get; set; }
        public decimal Mandeh { get; set; }
        public decimal MandehEtebar { get; set; }
        public decimal SarJam { get; set; }
        public decimal TakhfifForooshgah { get; set; }
        public decimal SarjamAddi { get; set; }
        public decimal JamGhablAzKasrVaEzafeh { get; set; }
        public string OnvanVahedKala { get; set; }
        public int ShomarehMarja { get; set; }
        public string NamTarafHesab { get; set; }
        public string AdressTarafHesab { get; set; }
        public string TelephoneTarafHesab { get; set; }
        public string Time { get; set; }
        public int ShomarehMiz { get; set; }
        public string TarikhAsli { get; set; }
        public string AlphabeticGheymat { get; set; }
        public decimal JamKolBedoneTakhfif { get; set; }
        public string Tozihat { get; set; }
        public string RadifTozihat { get; set; }
    }
}
