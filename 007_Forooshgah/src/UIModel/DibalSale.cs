/*
 * Plain data holder for one sale row with auto-properties only; Saat is nullable so a row may
 * carry no time, while the numeric fields default to zero.
 */
using System;

namespace Forooshgah.UIModel
{
    public class DibalSale
    {
        public long ID { get; set; }
        public string TotalBytes { get; set; }
        public DateTime? Saat { get; set; }
        public string ScaleDate { get; set; }
        public byte SacleNo { get; set; }

        public int RecieptNo { get; set; }
        public long GoodID { get; set; }
        public float Amount { get; set; }
        public float Price { get; set; }
        public float RowPrice { get; set; }
        public float FinalPrice { get; set; }
        public bool Off { get; set; }
    }
}
