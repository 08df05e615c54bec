using System;
using Mercury.Framework;

namespace Forooshgah
{
    /// <summary>A serial number of a good held in a warehouse (Kala.SerialHayeMojood).</summary>
    public class SerialKala : EntityObject
    {
        public Kala Kala { get; set; }
        public string Serial { get; set; }
        public int AnbarID { get; set; }
    }

    /// <summary>One good's count in one turn of a stocktaking round (AnbarGardaniViewModel); Meghdar is null where it wasn't counted.</summary>
    public class RadifAnbarGardani : EntityObject
    {
        public int Doreh { get; set; }
        public int Turn { get; set; }
        public Anbar Anbar { get; set; }
        public Kala Kala { get; set; }
        /// <summary>The good's stock in the warehouse when the round began.</summary>
        public decimal MojoodiAvalieh { get; set; }
        public decimal? Meghdar { get; set; }
        public DateTime Tarikh { get; set; }
    }
}
