
/*
 * Plain holder for a title and a decimal MondehtajamoiePayanDoreh, with no change notifications
 * and no checks on either value.
 */
namespace Forooshgah.UIModel
{
    public class BestankarModel
    {
        private string onvan;
        private decimal mondehtajamoiePayanDoreh;

        public string Onvan
        {
            get { return onvan; }
            set { onvan = value; }
        }

        public decimal MondehtajamoiePayanDoreh
        {
            get { return mondehtajamoiePayanDoreh; }
            set { mondehtajamoiePayanDoreh = value; }
        }


    }
}
