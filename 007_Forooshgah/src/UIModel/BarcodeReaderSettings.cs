/*
 * Holds one string setting, BarcodeDeviceName, in a keyless Parameters entity; the property is
 * virtual, so a subclass may override it, and each set goes through OnPropertyChanged.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    [EntityInfo(Name = "BarcodeReaderSettings", HasKey = false)]
    public class BarcodeReaderSettings : Parameters
    {
        private string _barcodeDeviceName;

        [EntityPropertyInfo(Name = "BarcodeDeviceName")]
        public virtual string BarcodeDeviceName
        {
            get { return _barcodeDeviceName; }
            set { OnPropertyChanged("BarcodeDeviceName", _barcodeDeviceName, _barcodeDeviceName = value); }
        }
    }

}
