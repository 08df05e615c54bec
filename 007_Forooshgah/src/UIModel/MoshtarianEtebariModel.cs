/*
 * Stores one record's figures: MoshtariID and Code as int, Onvan, Nam and NamKhanevadegi as
 * strings, and three decimal amounts. All members are plain get/set pairs with no validation, no
 * defaults beyond the type defaults, and no link between values.
 */
namespace Forooshgah.UIModel
{
    public class MoshtarianEtebariModel
    {
        private int moshtariID;
        private string onvan;
        private string _nam;
        private string _namKhanevadegi;
        private decimal etebariTasviehNashodeh;
        private decimal mizanEtebar;
        private int code;
        private decimal mandehEtebar;
        public int MoshtariID
        {
            get { return moshtariID; }
            set { moshtariID = value; }
        }
        public string Onvan
        {
            get { return onvan; }
            set { onvan = value; }
        }

        public string Nam
        {
            get { return _nam; }
            set { _nam = value; }
        }

        public string NamKhanevadegi
        {
            get { return _namKhanevadegi; }
            set { _namKhanevadegi = value; }
        }

        public decimal EtebariTasviehNashodeh
        {
            get { return etebariTasviehNashodeh; }
            set { etebariTasviehNashodeh = value; }
        }

        public decimal MizanEtebar
        {
            get { return mizanEtebar; }
            set { mizanEtebar = value; }
        }

        public int Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// Stored independently of the other amounts. If MizanEtebar is 500 and
        /// EtebariTasviehNashodeh is 200, MandehEtebar still reads 0 until something sets it.
        /// </summary>
        public decimal MandehEtebar
        {
            get { return mandehEtebar; }
            set { mandehEtebar = value; }
        }
    }
}
