/*
 * Keeps a small group of persisted settings under Mercury.Framework entity attributes, with one
 * backing field per property. A validation rule ties the port to its enable flag. Every setter
 * reports through the base class's three-argument OnPropertyChanged, passing the name, the old
 * value and the new value.
 */
using Mercury.Framework;

namespace Forooshgah.UIModel
{
    [EntityInfo(Name = "CustomerLcdSettings", HasKey = false)]
    public class CustomerLcdSettings : Parameters
    {
        private bool _lcdEnable;
        private bool _posbank2LineEnable;
        private string _posbank2LinePort;
        private string _posbank2LineFirstText;
        private string _posbank2LineLastText;

        [EntityPropertyInfo(Name = "LcdEnable")]
        public virtual bool LcdEnable
        {
            get { return _lcdEnable; }
            // C# evaluates arguments left to right, so the second argument captures the old field
            // value before the third assigns value to the field and passes the new one.
            set { this.OnPropertyChanged("LcdEnable", _lcdEnable, _lcdEnable = value); }
        }

        [EntityPropertyInfo(Name = "Posbank2LineEnable")]
        public virtual bool Posbank2LineEnable
        {
            get { return _posbank2LineEnable; }
            set { this.OnPropertyChanged("Posbank2LineEnable", _posbank2LineEnable, _posbank2LineEnable = value); }
        }

        [EntityPropertyInfo(Name = "Posbank2LinePort")]
        public virtual string Posbank2LinePort
        {
            get { return _posbank2LinePort; }
            set { this.OnPropertyChanged("Posbank2LinePort", _posbank2LinePort, _posbank2LinePort = value); }
        }

        [EntityPropertyInfo(Name = "Posbank2LineFirstText")]
        public virtual string Posbank2LineFirstText
        {
            get { return _posbank2LineFirstText; }
            set { this.OnPropertyChanged("Posbank2LineFirstText", _posbank2LineFirstText, _posbank2LineFirstText = value); }
        }

        [EntityPropertyInfo(Name = "Posbank2LineLastText")]
        public virtual string Posbank2LineLastText
        {
            get { return _posbank2LineLastText; }
            set { this.OnPropertyChanged("Posbank2LineLastText", _posbank2LineLastText, _posbank2LineLastText = value); }
        }

        public override void CustomValidate()
        {
            base.CustomValidate();
            // After the base checks run, an error goes on Posbank2LinePort only when
            // Posbank2LineEnable is true and the port is null or empty, and null is passed
            // otherwise. For example, enable true with port "" gets the message, and enable false
            // with port "" gets null.
            this.SetPropertyError("Posbank2LinePort",Posbank2LineEnable && string.IsNullOrEmpty(Posbank2LinePort)?"نمی تواند خالی باشد":null);
        }


    }
}
