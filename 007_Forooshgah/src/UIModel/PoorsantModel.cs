/*
 * Holds a name string and four int figures as plain get/set pairs. No value is computed from
 * another, so Poorsant is not derived from JameKoleForoosh and DarsatehPoorsant.
 */
namespace Forooshgah.UIModel
{
    public class PoorsantModel
    {
        private string forooshandeh;
        private int jameKoleForoosh;
        private int jameGhaymatKalaHayeForooshRafteh;
        /// <summary>
        /// Whole numbers only. A computed 12.7 assigned through an explicit (int) cast becomes 12,
        /// because C# truncates toward zero.
        /// </summary>
        private int darsadehPoorsant;
        private int poorsant;
        public string Forooshandeh
        {
            get { return forooshandeh; }
            set { forooshandeh = value; }
        }
        public int JameKoleForoosh
        {
            get { return jameKoleForoosh; }
            set { jameKoleForoosh = value; }
        }
        public int JameGhaymatKalaHayeForooshRafteh
        {
            get { return jameGhaymatKalaHayeForooshRafteh; }
            set { jameGhaymatKalaHayeForooshRafteh = value; }
        }

        public int DarsatehPoorsant
        {
            get { return darsadehPoorsant; }
            set { darsadehPoorsant = value; }
        }
        public int Poorsant
        {
            get { return poorsant; }
            set { poorsant = value; }
        }
    }
}
