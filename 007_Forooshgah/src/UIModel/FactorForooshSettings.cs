/*
 * Holds display switches and two footer strings as one keyless parameters entity, with the same
 * field-plus-virtual-property shape as the other settings classes. Fourteen properties are bool
 * flags and two are strings. Each getter returns its field, and each setter passes the property
 * name, the previous value and the new value to the base OnPropertyChanged. No validation override
 * is present, so any combination of flags and any footer text, null included, is accepted as it
 * is.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    [EntityInfo(Name = "FactorForooshSettings", HasKey = false)]
    public class FactorForooshSettings : Parameters
    {
        /// <summary>
        /// Every flag starts false, so a new instance has all switches off until values are loaded
        /// or assigned.
        /// </summary>
        private bool _takhfifVisibility;
        private bool _jamGhablAzKasrVaEzafehVisibility;
        private bool _bahayeKolVisibility;
        private bool _maliatVaAvarezVisibility;
        private bool _jamTakhfifVisibility;
        private bool _khordehPoolVisibility;
        private bool _mablaghTasviehVisibility;
        private bool _jamBeHarfVisibility;
        private bool _mandehVisibility;
        private bool _mandehHesabTarafHesabVisibility;
        private bool _preMandehHesabTarafHesabVisibility;
        private bool _tedadAghlamVisibility;
        /// <summary>
        /// FooterText1 and FooterText2 start as null rather than as empty strings, so code that
        /// reads them before assignment must handle null.
        /// </summary>
        private string _footerText1;
        private string _footerText2;
        private bool _addressTarafHesabVisibility;
        private bool _telephoneTarafHesabVisibility;

        /// <summary>
        /// The attribute Name, the property name and the string passed to OnPropertyChanged are the
        /// same for every property in this class; a rename that misses one of the three leaves them
        /// out of step.
        /// </summary>
        [EntityPropertyInfo(Name = "TakhfifVisibility")]
        public virtual bool TakhfifVisibility
        {
            get { return _takhfifVisibility; }
            // The second argument reads _takhfifVisibility before the third argument's assignment
            // runs, so switching the flag on passes false then true, and the field already holds
            // true inside the call.
            set { this.OnPropertyChanged("TakhfifVisibility", _takhfifVisibility, _takhfifVisibility = value); }
        }

        [EntityPropertyInfo(Name = "JamGhablAzKasrVaEzafehVisibility")]
        public virtual bool JamGhablAzKasrVaEzafehVisibility
        {
            get { return _jamGhablAzKasrVaEzafehVisibility; }
            set { this.OnPropertyChanged("JamGhablAzKasrVaEzafehVisibility", _jamGhablAzKasrVaEzafehVisibility, _jamGhablAzKasrVaEzafehVisibility = value); }
        }

        [EntityPropertyInfo(Name = "BahayeKolVisibility")]
        public virtual bool BahayeKolVisibility
        {
            get { return _bahayeKolVisibility; }
            set { this.OnPropertyChanged("BahayeKolVisibility", _bahayeKolVisibility, _bahayeKolVisibility = value); }
        }

        [EntityPropertyInfo(Name = "MaliatVaAvarezVisibility")]
        public virtual bool MaliatVaAvarezVisibility
        {
            get { return _maliatVaAvarezVisibility; }
            set { this.OnPropertyChanged("MaliatVaAvarezVisibility", _maliatVaAvarezVisibility, _maliatVaAvarezVisibility = value); }
        }

        [EntityPropertyInfo(Name = "JamTakhfifVisibility")]
        public virtual bool JamTakhfifVisibility
        {
            get { return _jamTakhfifVisibility; }
            set { this.OnPropertyChanged("JamTakhfifVisibility", _jamTakhfifVisibility, _jamTakhfifVisibility = value); }
        }

        [EntityPropertyInfo(Name = "KhordehPoolVisibility")]
        public virtual bool KhordehPoolVisibility
        {
            get { return _khordehPoolVisibility; }
            set { this.OnPropertyChanged("KhordehPoolVisibility", _khordehPoolVisibility, _khordehPoolVisibility = value); }
        }

        [EntityPropertyInfo(Name = "MablaghTasviehVisibility")]
        public virtual bool MablaghTasviehVisibility
        {
            get { return _mablaghTasviehVisibility; }
            set { this.OnPropertyChanged("MablaghTasviehVisibility", _mablaghTasviehVisibility, _mablaghTasviehVisibility = value); }
        }

        [EntityPropertyInfo(Name = "JamBeHarfVisibility")]
        public virtual bool JamBeHarfVisibility
        {
            get { return _jamBeHarfVisibility; }
            set { this.OnPropertyChanged("JamBeHarfVisibility", _jamBeHarfVisibility, _jamBeHarfVisibility = value); }
        }

        [EntityPropertyInfo(Name = "MandehVisibility")]
        public virtual bool MandehVisibility
        {
            get { return _mandehVisibility; }
            set { this.OnPropertyChanged("MandehVisibility", _mandehVisibility, _mandehVisibility = value); }
        }

        [EntityPropertyInfo(Name = "MandehHesabTarafHesabVisibility")]
        public virtual bool MandehHesabTarafHesabVisibility
        {
            get { return _mandehHesabTarafHesabVisibility; }
            // Setting the same value again still calls OnPropertyChanged, with equal old and new
            // arguments; whether that raises anything is left to the base class.
            set { this.OnPropertyChanged("MandehHesabTarafHesabVisibility", _mandehHesabTarafHesabVisibility, _mandehHesabTarafHesabVisibility = value); }
        }

        [EntityPropertyInfo(Name = "PreMandehHesabTarafHesabVisibility")]
        public virtual bool PreMandehHesabTarafHesabVisibility
        {
            get { return _preMandehHesabTarafHesabVisibility; }
            set { this.OnPropertyChanged("PreMandehHesabTarafHesabVisibility", _preMandehHesabTarafHesabVisibility, _preMandehHesabTarafHesabVisibility = value); }
        }

        [EntityPropertyInfo(Name = "TedadAghlamVisibility")]
        public virtual bool TedadAghlamVisibility
        {
            get { return _tedadAghlamVisibility; }
            set { this.OnPropertyChanged("TedadAghlamVisibility", _tedadAghlamVisibility, _tedadAghlamVisibility = value); }
        }

        [EntityPropertyInfo(Name = "FooterText1")]
        public virtual string FooterText1
        {
            get { return _footerText1; }
            // A null or empty string is stored as given; nothing here trims or checks the text.
            set { this.OnPropertyChanged("FooterText1", _footerText1, _footerText1 = value); }
        }

        [EntityPropertyInfo(Name = "FooterText2")]
        public virtual string FooterText2
        {
            get { return _footerText2; }
            set { this.OnPropertyChanged("FooterText2", _footerText2, _footerText2 = value); }
        }

        [EntityPropertyInfo(Name = "AddressTarafHesabVisibility")]
        public virtual bool AddressTarafHesabVisibility
        {
            get { return _addressTarafHesabVisibility; }
            // No property here reads another, so the flags and footer strings can be set in any
            // order.
            set { this.OnPropertyChanged("AddressTarafHesabVisibility", _addressTarafHesabVisibility, _addressTarafHesabVisibility = value); }
        }

        [EntityPropertyInfo(Name = "TelephoneTarafHesabVisibility")]
        public virtual bool TelephoneTarafHesabVisibility
        {
            get { return _telephoneTarafHesabVisibility; }
            set { this.OnPropertyChanged("TelephoneTarafHesabVisibility", _telephoneTarafHesabVisibility, _telephoneTarafHesabVisibility = value); }
        }
    }
}
