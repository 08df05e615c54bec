/*
 * Holds one cheque-style record as bindable properties and reports changes through
 * INotifyPropertyChanged. Each setter stores the value first and then raises the event, so a
 * handler that reads the property back gets the new value. No setter compares the old and new
 * values, so assigning the same value again still raises the event.
 */
using System.ComponentModel;
using Arash;

namespace Forooshgah.UIModel
{
    public class ChekNotifications : INotifyPropertyChanged
    {
        string shomarehChek;
        decimal mablagh;
        PersianDate tarikh;
        HesabBanki shomarehHesab;
        Bank bankName;
        string shobeCode;
        string shobehName;
        string vaziate;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between the check and the call cannot leave a null delegate to
            // invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// The string given to OnPropertyChanged must match the property name exactly, or listeners
        /// keyed on the name never hear of the change.
        /// </summary>
        public string ShomarehChek
        {
            get { return shomarehChek; }
            set { shomarehChek = value; OnPropertyChanged("ShomarehChek"); }
        }

        public decimal Mablagh
        {
            get { return mablagh; }
            set { mablagh = value; OnPropertyChanged("Mablagh"); }
        }
        public PersianDate Tarikh
        {
            get { return tarikh; }
            set { tarikh = value; OnPropertyChanged("Tarikh"); }
        }
        public HesabBanki ShomarehHesab
        {
            get { return shomarehHesab; }
            set { shomarehHesab = value; OnPropertyChanged("ShomarehHesab"); }
        }
        public Bank BankName
        {
            get { return bankName; }
            set { bankName = value; OnPropertyChanged("BankName"); }
        }
        public string ShobeCode
        {
            get { return shobeCode; }
            set { shobeCode = value; OnPropertyChanged("ShobeCode"); }
        }
        public string ShobehName
        {
            get { return shobehName; }
            set { shobehName = value; OnPropertyChanged("ShobehName"); }
        }
        public string Vaziate
        {
            get { return vaziate; }
            set { vaziate = value; OnPropertyChanged("Vaziate"); }
        }
    }
}
