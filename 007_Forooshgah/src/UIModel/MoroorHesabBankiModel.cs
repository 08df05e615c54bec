/*
 * Pairs per-record totals (ID, HesabBanki, opening and in-period decimal amounts, MandehTajamoee)
 * with the MoroorHesabBankiDetailsRowModel rows in DetailRow. Its layout matches
 * MoroorGardeshMaliSandoghdarModel member for member and differs only in the row type. Both models
 * keep their totals as stored values that no code here recomputes from the rows.
 */
using System.Collections.Generic;

namespace Forooshgah.UIModel
{
    public class MoroorHesabBankiModel
    {
        private int id;
        private string hesabBanki;
        private decimal bedehkariAvalDoreh;
        private decimal bestankariAvalDoreh;
        private decimal bedehkariTayDoreh;
        private decimal bestankariTayDoreh;
        private decimal mandehTajamoee;
        /// <summary>
        /// Null until assigned because the class never creates the list. Adding to DetailRow on a
        /// new instance therefore throws a NullReferenceException.
        /// </summary>
        private List<MoroorHesabBankiDetailsRowModel> detailRow;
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
        /// Holds whatever is assigned; it is not kept equal to any combination of the other
        /// amounts.
        /// </summary>
        public decimal MandehTajamoee
        {
            get { return mandehTajamoee; }
            set { mandehTajamoee = value; }
        }

        public List<MoroorHesabBankiDetailsRowModel> DetailRow
        {
            get { return detailRow; }
            set { detailRow = value; }
        }
    }
}
