/*
 * Holds an enable flag, an authentication switch, four strings and an integer range as a keyless
 * parameters entity built on Mercury.Framework attributes. Each property reads its private field
 * and writes through OnPropertyChanged with the property's name, the old value and the new one.
 * The attribute name, the property name and the literal all match, so renaming one means renaming
 * all three.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    [EntityInfo(Name = "DonyayePardazeshKharidEtebariSetting", HasKey = false)]
    public class DonyayePardazeshKharidEtebariSetting : Parameters
    {
        /// <summary>
        /// The flags default to false and the strings to null until they are loaded or set.
        /// </summary>
        private bool _donyayePardazeshEnable;
        private bool _donyayePardazeshWindowsAuthentication;
        private string _donyayePardazeshServer;
        private string _donyayePardazeshDatabase;
        private string _donyayePardazeshUsername;
        private string _donyayePardazeshPassword;
        /// <summary>
        /// DeviceNoFrom and DeviceNoTo are stored independently and both start at 0; this class
        /// sets no rule between them, so any ordering, including From greater than To, is kept as
        /// given.
        /// </summary>
        private int _deviceNoFrom;
        private int _deviceNoTo;

        [EntityPropertyInfo(Name = "DonyayePardazeshEnable")]
        public virtual bool DonyayePardazeshEnable
        {
            get { return _donyayePardazeshEnable; }
            set { this.OnPropertyChanged("DonyayePardazeshEnable", _donyayePardazeshEnable, _donyayePardazeshEnable = value); }
        }

        [EntityPropertyInfo(Name = "DonyayePardazeshWindowsAuthentication")]
        public virtual bool DonyayePardazeshWindowsAuthentication
        {
            get { return _donyayePardazeshWindowsAuthentication; }
            set { this.OnPropertyChanged("DonyayePardazeshWindowsAuthentication", _donyayePardazeshWindowsAuthentication, _donyayePardazeshWindowsAuthentication = value); }
        }

        [EntityPropertyInfo(Name = "DonyayePardazeshServer")]
        public virtual string DonyayePardazeshServer
        {
            get { return _donyayePardazeshServer; }
            set { this.OnPropertyChanged("DonyayePardazeshServer", _donyayePardazeshServer, _donyayePardazeshServer = value); }
        }

        [EntityPropertyInfo(Name = "DonyayePardazeshDatabase")]
        public virtual string DonyayePardazeshDatabase
        {
            get { return _donyayePardazeshDatabase; }
            set { this.OnPropertyChanged("DonyayePardazeshDatabase", _donyayePardazeshDatabase, _donyayePardazeshDatabase = value); }
        }

        [EntityPropertyInfo(Name = "DonyayePardazeshUsername")]
        public virtual string DonyayePardazeshUsername
        {
            get { return _donyayePardazeshUsername; }
            set { this.OnPropertyChanged("DonyayePardazeshUsername", _donyayePardazeshUsername, _donyayePardazeshUsername = value); }
        }

        [EntityPropertyInfo(Name = "DonyayePardazeshPassword")]
        public virtual string DonyayePardazeshPassword
        {
            get { return _donyayePardazeshPassword; }
            set { this.OnPropertyChanged("DonyayePardazeshPassword", _donyayePardazeshPassword, _donyayePardazeshPassword = value); }
        }

        [EntityPropertyInfo(Name = "DeviceNoFrom")]
        public virtual int DeviceNoFrom
        {
            get { return _deviceNoFrom; }
            // Because the assignment sits inside the argument list, the field already holds the
            // new value when OnPropertyChanged runs; for example, setting DeviceNoFrom from 0 to 5
            // passes 0 and 5 and leaves the field at 5.
            set { this.OnPropertyChanged("DeviceNoFrom", _deviceNoFrom, _deviceNoFrom = value); }
        }

        [EntityPropertyInfo(Name = "DeviceNoTo")]
        public virtual int DeviceNoTo
        {
            get { return _deviceNoTo; }
            set { this.OnPropertyChanged("DeviceNoTo", _deviceNoTo, _deviceNoTo = value); }
        }
    }
}
