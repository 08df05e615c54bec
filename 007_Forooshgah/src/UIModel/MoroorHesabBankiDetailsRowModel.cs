/*
 * Holds one detail row as plain get/set properties: two strings, five decimal amounts and an int
 * ShomarehSanad. It has the same shape as MoroorGardeshMaliSandoghdarDetailsRow, except that its
 * amounts are decimal rather than double and the number field is declared last.
 */
namespace Forooshgah.UIModel
{
    public class MoroorHesabBankiDetailsRowModel
    {
        private string onvanNoeSanad;
        /// <summary>
        /// Kept as a string, so no date parsing or validation happens here and any text, including
        /// null, is accepted.
        /// </summary>
        private string date;
        private decimal bedehkariAvalDoreh;
        private decimal bestankariAvalDoreh;
        private decimal bedehkar;
        private decimal bestankar;
        private decimal mandehTajamoee;
        private int shomarehSanad;
        public string OnvanNoeSanad
        {
            get { return onvanNoeSanad; }
            set { onvanNoeSanad = value; }
        }

        public string Date
        {
            get { return date; }
            set { date = value; }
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

        public decimal Bedehkar
        {
            get { return bedehkar; }
            set { bedehkar = value; }
        }

        public decimal Bestankar
        {
            get { return bestankar; }
            set { bestankar = value; }
        }

        /// <summary>
        /// Named MondehTajamoee, while its field and MoroorHesabBankiModel use MandehTajamoee; code
        /// that refers to it by name must use this spelling.
        /// </summary>
        public decimal MondehTajamoee
        {
            get { return mandehTajamoee; }
            set { mandehTajamoee = value; }
        }

        public int ShomarehSanad
        {
            get { return shomarehSanad; }
            set { shomarehSanad = value; }
        }
    }
}
