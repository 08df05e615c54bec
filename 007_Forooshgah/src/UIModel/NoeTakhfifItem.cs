/*
 * Pairs a nullable NoeTakhfif value with a display name and offers a fixed three-entry list of
 * such pairs.
 */
using System.Collections.Generic;

namespace Forooshgah.UIModel
{
    public class NoeTakhfifItem
    {
        public NoeTakhfif? NoeTakhfifValue { get; set; }
        public string NoeTakhfifName { get; set; }
        public static List<NoeTakhfifItem> Items
        {
            get
            {
                // A new list is built on every read, so changes to one result never affect the
                // next, and items from separate reads are distinct objects. The first entry pairs
                // null with "-".
                return new List<NoeTakhfifItem>() {
                    new NoeTakhfifItem(){ NoeTakhfifValue=null, NoeTakhfifName="-"},
                    new NoeTakhfifItem(){ NoeTakhfifValue=NoeTakhfif.Mablaghi, NoeTakhfifName="مبلغی"},
                    new NoeTakhfifItem(){ NoeTakhfifValue=NoeTakhfif.Darsadi, NoeTakhfifName="درصدی"},
                    };
            }
        }
    }
}
