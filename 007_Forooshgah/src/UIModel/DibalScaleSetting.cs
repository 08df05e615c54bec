/*
 * Holds an enable flag, an authentication switch and four strings as a keyless persisted
 * parameters entity. It follows the same shape as the other settings classes: a private backing
 * field, a virtual property tagged with a matching EntityPropertyInfo name, and a setter that
 * hands the name, old value and new value to OnPropertyChanged.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    [EntityInfo(Name = "DibalScaleSetting", HasKey = false)]
    public class DibalScaleSetting : Parameters
    {
        /// <summary>
        /// Until they are set, both flags are false and all four strings are null; this class adds
        /// no CustomValidate rule, so an empty server or database is not flagged here.
        /// </summary>
        private bool _dibalEnable;
        private bool _dibalWindowsAuthentication;
        private string _dibalServer;
        private string _dibalDatabase;
        private string _dibalUsername;
        private string _dibalPassword;

        [EntityPropertyInfo(Name = "DibalEnable")]
        public virtual bool DibalEnable
        {
            get { return _dibalEnable; }
            set { this.OnPropertyChanged("DibalEnable", _dibalEnable, _dibalEnable = value); }
        }

        [EntityPropertyInfo(Name = "DibalWindowsAuthentication")]
        public virtual bool DibalWindowsAuthentication
        {
            get { return _dibalWindowsAuthentication; }
            // The old value is read as the second argument before the third argument assigns the
            // new one, so a switch from false to true passes false, then true.
            set { this.OnPropertyChanged("DibalWindowsAuthentication", _dibalWindowsAuthentication, _dibalWindowsAuthentication = value); }
        }

        [EntityPropertyInfo(Name = "DibalServer")]
        public virtual string DibalServer
        {
            get { return _dibalServer; }
            set { this.OnPropertyChanged("DibalServer", _dibalServer, _dibalServer = value); }
        }

        [EntityPropertyInfo(Name = "DibalDatabase")]
        public virtual string DibalDatabase
        {
            get { return _dibalDatabase; }
            set { this.OnPropertyChanged("DibalDatabase", _dibalDatabase, _dibalDatabase = value); }
        }

        [EntityPropertyInfo(Name = "DibalUsername")]
        public virtual string DibalUsername
        {
            get { return _dibalUsername; }
            set { this.OnPropertyChanged("DibalUsername", _dibalUsername, _dibalUsername = value); }
        }

        [EntityPropertyInfo(Name = "DibalPassword")]
        public virtual string DibalPassword
        {
            get { return _dibalPassword; }
            set { this.OnPropertyChanged("DibalPassword", _dibalPassword, _dibalPassword = value); }
        }
    }
}
