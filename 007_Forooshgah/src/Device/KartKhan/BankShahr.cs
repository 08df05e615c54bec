/*
 * Wraps the PAX PC-POS PosCommander for card purchases. One of the SetConnectionParameters
 * overloads must succeed before Purchase is called; otherwise Purchase throws.
 */
using System;
using System.Net;
using PAX.PCPOS;

namespace Forooshgah.Device.KartKhan
{
    public class BankShahr
    {
        private readonly PosCommander _posCommander;
        private bool _initialized;

        public BankShahr()
        {
            // Uses the library's shared Instance rather than creating a new commander.
            _posCommander = PosCommander.Instance;
            _initialized = false;
        }

        public void SetConnectionParameters(IPAddress ip, int timeout)
        {
            // _initialized records whether Init succeeded, so a failed connection leaves Purchase
            // throwing.
            _initialized = _posCommander.Init(ip, timeout);
        }

        public void SetConnectionParameters(string portName, string baudRate, int timeout)
        {
            _initialized = _posCommander.Init(portName, baudRate, timeout);
        }

        public bool Purchase(int amount, out Response response)
        {
            if (_initialized)
            {
                var resp = _posCommander.Purchase(
                    "", // dont need this in for this bank
                    amount.ToString(), // transaction amount
                    true, // need printing
                    "", // transaction note 1
                    "", // transacition note 2
                    "" // transaction slogan
                    );

                // The raw response is returned even when the purchase fails.
                response = resp;

                // A purchase counts as successful only when the call succeeds and the response
                // code is 00.
                return resp.Success && resp.TransactionInfo.ResponseCode == "00";
            }
            throw new Exception("Connection is not established");
        }

        public string GetErrorDescription(int errorCode)
        {
            return "";
        }
    }
}
