/*
 * Carries one customer's figures as a plain data holder: name fields, a Code, a decimal
 * MondehtajamoiePayanDoreh, and integer MizanEtebar and MandehEtebar values. Unlike the Parameters
 * settings classes, it raises no change notifications.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    public class BedehkarModel
    {
        private int moshtariID;
        private string onvan;
        private string _firstName;
        private string _lastName;
        private decimal mondehtajamoiePayanDoreh;
        private int mizanEtebar;
        private int code;
        private int mandehEtebar;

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

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        /// <summary>
        /// This is a decimal, while MizanEtebar and MandehEtebar are int, so arithmetic that mixes
        /// them converts the int values to decimal implicitly.
        /// </summary>
        public decimal MondehtajamoiePayanDoreh
        {
            get { return mondehtajamoiePayanDoreh; }
            set { mondehtajamoiePayanDoreh = value; }
        }

        public int MizanEtebar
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
        /// Stored as it is set; nothing here computes it from MizanEtebar or from the balance.
        /// </summary>
        public int MandehEtebar
        {
            get { return mandehEtebar; }
            set { mandehEtebar = value; }
        }
    }
}
