/*
 * Holds a Kala object together with a separate Decimal, MojoodiJadid, as plain get/set properties
 * with no validation or link between them.
 */
using Forooshgah.UIModel;
using System;

namespace Forooshgah.UIModel
{
    public class KalaModel
    {
        private Decimal _mojoodiJadid;
        public Decimal MojoodiJadid
        {
            get { return _mojoodiJadid; }
            set { _mojoodiJadid = value; }
        }

        private Kala _newKala;
        public Kala NewKala
        {
            get { return _newKala; }
            set { _newKala = value; }
        }

    }
}
