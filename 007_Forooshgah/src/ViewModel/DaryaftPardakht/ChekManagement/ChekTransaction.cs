using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Forooshgah.ViewModel.DaryaftPardakht.ChekManagement
{
    /// <summary>
    /// What a cheque dialog asks for: the date and a note, checked again on every change so the
    /// dialog's Save reads the current IsValid.
    /// </summary>
    public abstract class ChekTransaction : INotifyPropertyChanged, IDataErrorInfo
    {
        readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        DateTime? _tarikh = DateTime.Today;
        string _tozihat;

        public DateTime? Tarikh { get => _tarikh; set => Changed(nameof(Tarikh), _tarikh = value); }
        public string Tozihat { get => _tozihat; set => Changed(nameof(Tozihat), _tozihat = value); }

        public bool IsValid => _errors.Count == 0;

        public void Validate()
        {
            _errors.Clear();
            if (Tarikh == null) _errors[nameof(Tarikh)] = "تاریخ نمی تواند خالی باشد";
            OnValidate(_errors);
        }

        protected virtual void OnValidate(Dictionary<string, string> errors) { }

        protected void Changed(string name, object value)
        {
            Validate();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string Error => string.Join(Environment.NewLine, _errors.Values);
        public string this[string columnName] => _errors.TryGetValue(columnName, out var e) ? e : null;
    }

    /// <summary>A transaction that also names the bank account the cheque goes to.</summary>
    public abstract class ChekBankTransaction : ChekTransaction
    {
        HesabBanki _hesabBanki;
        public HesabBanki HesabBanki { get => _hesabBanki; set => Changed(nameof(HesabBanki), _hesabBanki = value); }

        protected override void OnValidate(Dictionary<string, string> errors)
        {
            if (HesabBanki == null) errors[nameof(HesabBanki)] = "حساب بانکی مشخص نشده است";
        }
    }

    /// <summary>Refund of a received cheque to its payer.</summary>
    public class EsterdadTransaction : ChekTransaction { }

    /// <summary>Return of a paid cheque.</summary>
    public class OdatTransaction : ChekTransaction { }

    /// <summary>Direct collection of a cheque.</summary>
    public class VosoolMostaghimTransaction : ChekTransaction { }

    /// <summary>Transfer of a cheque to a bank account.</summary>
    public class VagozariTransaction : ChekBankTransaction { }

    /// <summary>Collection of a cheque through a bank account.</summary>
    public class VosoolTransaction : ChekBankTransaction { }
}
