/*
 * Groups totals for one record (ID, HesabBanki, two opening and two in-period decimal amounts,
 * MandehTajamoee) with a list of MoroorGardeshMaliSandoghdarDetailsRow rows in DetailRow. The
 * totals are stored values only. Nothing sums the rows, so the code that fills the model is
 * responsible for keeping the totals consistent with DetailRow.
 */
using System.Collections.Generic;

namespace Forooshgah.UIModel
{
    public class MoroorGardeshMaliSandoghdarModel
    {
        private int id;
        private string hesabBanki;
        private decimal bedehkariAvalDoreh;
        private decimal bestankariAvalDoreh;
        private decimal bedehkariTayDoreh;
        private decimal bestankariTayDoreh;
        private decimal mandehTajamoee;
        /// <summary>
        /// Starts as null, not as an empty list. Callers must assign a list before adding rows, and
        /// readers must handle null.
        /// </summary>
        private List<MoroorGardeshMaliSandoghdarDetailsRow> detailRow;
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string HesabBanki
        {
            get { return hesabBanki; }
            set { hesabBanki = value; }
        }

        public decimal BedehkariAvalDoreh
        {
            get { return bedehkariAvalDoreh; }
            set { bedehkariAvalDoreh = value; }
        }

        public decimal BestankariAvalDoreh
        {
            get { return bestankariAvalDoreh; }
            set { bestankariAvalDoreh = value; }
        }

        public decimal BedehkariTayDoreh
        {
            get { return bedehkariTayDoreh; }
            set { bedehkariTayDoreh = value; }
        }

        public decimal BestankariTayDoreh
        {
            get { return bestankariTayDoreh; }
            set { bestankariTayDoreh = value; }
        }

        /// <summary>
        /// Not derived from the other four amounts. For example, setting BedehkariTayDoreh to 100
        /// leaves MandehTajamoee unchanged.
        /// </summary>
        public decimal MandehTajamoee
        {
            get { return mandehTajamoee; }
            set { mandehTajamoee = value; }
        }

        public List<MoroorGardeshMaliSandoghdarDetailsRow> DetailRow
        {
            get { return detailRow; }
            set { detailRow = value; }
        }
    }
}
