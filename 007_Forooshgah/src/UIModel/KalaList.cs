using Mercury.Framework;

namespace Forooshgah.UIModel
{
    /// <summary>A row of the goods list: the columns of table Kala the list shows and filters on (read only).</summary>
    [EntityInfo(Name = "Kala")]
    public class KalaList : EntityObject
    {
        public string Onvan { get; set; }
        public long Code { get; set; }
        public string Barcode { get; set; }
        public decimal GheymatForoosh { get; set; }
        public decimal Mojoodi { get; set; }
        public bool Khedmat { get; set; }
        public GoroohKala GoroohKala { get; set; }
    }
}
