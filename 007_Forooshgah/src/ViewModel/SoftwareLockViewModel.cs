/*
 * Activates the licence: any licence text the user enters is written to SoftwareLock.LicenseFile,
 * then the stored signature is checked and the result is shown in Message.
 */
using System.IO;
using Forooshgah.Helper;
using Forooshgah.UIModel;

namespace Forooshgah.ViewModel
{
    /// <summary>Licence activation: the licence the maker issued is saved beside the program and checked.</summary>
    class SoftwareLockViewModel : ViewModel
    {
        string _license, _message;

        public SoftwareLockViewModel()
        {
            ActivateCommand = new FrooshgahRelayCommand(o => Activate());
        }

        public string LockId => SoftwareLock.GetSavedLockId();

        public string License
        {
            get => _license;
            set => Set(ref _license, value);
        }

        public string Message
        {
            get => _message;
            set => Set(ref _message, value);
        }

        public FrooshgahRelayCommand ActivateCommand { get; }

        /// <summary>
        /// Blank text leaves the file untouched, so Activate just rechecks the existing licence. It
        /// returns the same result that Message shows.
        /// </summary>
        public bool Activate()
        {
            if (!string.IsNullOrWhiteSpace(License))
                File.WriteAllText(SoftwareLock.LicenseFile, License);
            // Makes the view reread LockId after a licence file may have been written.
            RaisePropertyChanged(() => LockId);
            var valid = SoftwareLock.CheckSign();
            Message = valid ? "مجوز نرم افزار فعال شد" : "مجوز نرم افزار معتبر نیست";
            return valid;
        }
    }
}
