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
}
