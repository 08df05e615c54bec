/*
 * Carries one row of detail figures as plain fields with get/set pairs: an int ShomarehSandad, two
 * strings and six double amounts. Nothing is calculated or checked; each property only stores and
 * returns what it is given.
 */
namespace Forooshgah.UIModel
{
    public class MoroorGardeshMaliSandoghdarDetailsRow
    {
        private int shomarehSandad;
        private string onvanNoeSanad;
        private string date;
        /// <summary>
        /// Amounts in this row are double, while MoroorGardeshMaliSandoghdarModel uses decimal.
        /// Copying a decimal into one of them needs an explicit cast and can lose precision.
        /// </summary>
        private double bedehkariAvalDoreh;
        private double bestankariAvalDoreh;
        private double bedehkar;
        private double bestankar;
        private double mandehTajamoee;
        public int ShomarehSandad
        {
            get { return shomarehSandad; }
            set { shomarehSandad = value; }
        }

        public string OnvanNoeSanad
        {
            get { return onvanNoeSanad; }
            set { onvanNoeSanad = value; }
        }

        /// <summary>
        /// Kept as a string, so no date parsing or validation happens here and any text, including
        /// null, is accepted.
        /// </summary>
        public string Date
        {
            get { return date; }
            set { date = value; }
        }

        public double BedehkariAvalDoreh
        {
            get { return bedehkariAvalDoreh; }
            set { bedehkariAvalDoreh = value; }
        }

        public double BestankariAvalDoreh
        {
            get { return bestankariAvalDoreh; }
            set { bestankariAvalDoreh = value; }
        }

        public double Bedehkar
        {
            get { return bedehkar; }
            set { bedehkar = value; }
        }

        public double Bestankar
        {
            get { return bestankar; }
            set { bestankar = value; }
        }

        /// <summary>
        /// Named MondehTajamoee, unlike its field and the parent model's MandehTajamoee; binding or
        /// reflection by name must use this spelling.
        /// </summary>
        public double MondehTajamoee
        {
            get { return mandehTajamoee; }
            set { mandehTajamoee = value; }
        }
    }
}
