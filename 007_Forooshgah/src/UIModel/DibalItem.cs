/*
 * Plain data holder for one item record, with auto-properties and no change notification; ID and
 * Section are bytes, so each holds only 0 to 255.
 */
using System;


namespace Forooshgah.UIModel
{
    public class DibalItem
    {
        public byte ID { get; set; }
        public int PluDesc { get; set; }
        public string Code { get; set; }
        public string Desc { get; set; }
        public byte Section { get; set; }
        public byte Units { get; set; }
        public Single Price { get; set; }
        public bool NewArrival { get; set; }
    }
}
