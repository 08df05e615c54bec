/*
 * Holds a set of scale settings as a Parameters subclass: four bool flags, two strings (ServerIP,
 * ComPort) and four ints (PortNumber, BaudRate, ScaleId, HostId). Each property is virtual,
 * carries an EntityPropertyInfo attribute with its own name, and sends every assignment through
 * the inherited OnPropertyChanged with the property name, the old value and the new value. No
 * setter validates or converts its input. Until they are set, flags read false, numbers read 0 and
 * strings read null.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    /// <summary>
    /// The Name values here and on each property are plain string literals. Renaming the class or a
    /// property leaves them unchanged, so they must be edited by hand to stay in step.
    /// </summary>
    [EntityInfo(Name = "MahakScaleSetting", HasKey = false)]
    public class MahakScaleSetting : Parameters
    {
        private bool _mahakEnable;
        [EntityPropertyInfo(Name = "MahakEnable")]
        public virtual bool MahakEnable
        {
            get { return _mahakEnable; }
            // C# evaluates arguments left to right. The old value of _mahakEnable is read first,
            // then the assignment stores value and passes it as the third argument, so the field
            // is already updated when OnPropertyChanged runs. Every setter below follows the same
            // order.
            set { this.OnPropertyChanged("MahakEnable", _mahakEnable, _mahakEnable = value); }
        }
        
        private bool _isConnected;
        [EntityPropertyInfo(Name = "IsConnected")]
        public virtual bool IsConnected
        {
            get { return _isConnected; }
            set { this.OnPropertyChanged("IsConnected", _isConnected, _isConnected = value); }
        }

        private bool _isPlus;
        [EntityPropertyInfo(Name = "IsPlus")]
        public virtual bool IsPlus
        {
            get { return _isPlus; }
            set { this.OnPropertyChanged("IsPlus", _isPlus, _isPlus = value); }
        }

        private bool _network;
        [EntityPropertyInfo(Name = "Network")]
        public virtual bool Network
        {
            get { return _network; }
            set { this.OnPropertyChanged("Network", _network, _network = value); }
        }

        private string _serverIP;
        [EntityPropertyInfo(Name = "ServerIP")]
        public virtual string ServerIP
        {
            get { return _serverIP; }
            // Stored exactly as given. No address format is checked, and null or empty strings
            // pass through to OnPropertyChanged unchanged.
            set { this.OnPropertyChanged("ServerIP", _serverIP, _serverIP = value); }
        }

        private int _portNumber;
        [EntityPropertyInfo(Name = "PortNumber")]
        public virtual int PortNumber
        {
            get { return _portNumber; }
            // Any int is accepted here, including 0 or negative numbers; no range check is done
            // before the field is updated.
            set { this.OnPropertyChanged("PortNumber", _portNumber, _portNumber = value); }
        }

        private string _comPort;
        [EntityPropertyInfo(Name = "ComPort")]
        public virtual string ComPort
        {
            get { return _comPort; }
            set { this.OnPropertyChanged("ComPort", _comPort, _comPort = value); }
        }

        private int _baudRate;
        [EntityPropertyInfo(Name = "BaudRate")]
        public virtual int BaudRate
        {
            get { return _baudRate; }
            set { this.OnPropertyChanged("BaudRate", _baudRate, _baudRate = value); }
        }

        private int _scaleId;
        [EntityPropertyInfo(Name = "ScaleId")]
        public virtual int ScaleId
        {
            get { return _scaleId; }
            set { this.OnPropertyChanged("ScaleId", _scaleId, _scaleId = value); }
        }

        private int _hostId;
        [EntityPropertyInfo(Name = "HostId")]
        public virtual int HostId
        {
            get { return _hostId; }
            set { this.OnPropertyChanged("HostId", _hostId, _hostId = value); }
        }

    }
}
