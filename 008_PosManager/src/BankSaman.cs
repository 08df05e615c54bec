/*
 * Runs a purchase on a terminal through the SSP1126 PcPosFactory and reports the result through
 * ResponseEvent. PurchaseAsync creates and configures a factory for the LAN or serial link,
 * subscribes the result handler and starts the purchase. The factory later raises
 * PosResultReceived, and its handler fills a Response, disposes the factory and raises the event.
 * Disposal resets the initialized flag, so each purchase after a reply or a cancel builds a new
 * factory.
 */
using System;
using System.Collections.Generic;

using SSP1126.PcPos;
using SSP1126.PcPos.BaseClasses;
using SSP1126.PcPos.Infrastructure;
using System.Net;
using System.Globalization;

namespace PosManager
{
    /// <summary>
    /// Unlike the PcPosClassLibrary terminals, this one offers cancellation: CancelAvailable is
    /// true and CancelPurchase disposes the factory.
    /// </summary>
    class BankSaman : IPos
    {
        private PcPosFactory _PcPosFactory;
        bool initialized;
        IPAddress ip;
        int lanPort;
        string portName;
        bool isLanConnection;
        int timeout;
        string additionalData;

        public event ResponseEventDelegate ResponseEvent;

        public bool CancelAvailable
        {
            get { return true; }
        }

        public BankSaman(IPAddress ip, int port, int timeout)
        {
            this.ip = ip;
            lanPort = port;
            this.timeout = timeout;
            this.isLanConnection = true;
        }

        public BankSaman(string portName, int timeout)
        {
            this.portName = portName;
            this.timeout = timeout;
            this.isLanConnection = false;
        }

        /// <summary>
        /// Disposes any factory still open when the instance is finalized.
        /// </summary>
        ~BankSaman()
        {
            DisposePcPos();
        }

        /// <summary>
        /// Does nothing while a factory is live. Otherwise it creates a factory, hooks both events
        /// before choosing the link, and calls Initialization with Farsi replies, the stored
        /// timeout and AsyncType.Completed.
        /// </summary>
        private void Initialize()
        {
            if (!initialized)
            {
                // A fixed XML print list that is passed as the additional data of every purchase.
                additionalData = "<?xml version=\"1.0\" encoding=\"utf-16\"?><List><print><item>123</item><value>a</value><alignment>0</alignment><receipttype>0</receipttype></print><print><item>456</item><value>c</value><alignment>1</alignment><receipttype>1</receipttype></print></List>";
                _PcPosFactory = new PcPosFactory();
                _PcPosFactory.CardSwiped += new SSPCardSwipedDelegate(_PcPosFactory_CardSwiped);
                _PcPosFactory.PosResultReceived += new SSPPosResultReceivedDelegate(_PcPosFactory_PosResultReceived);
                if (isLanConnection)
                    _PcPosFactory.SetLan(ip.ToString(), lanPort);
                else
                    _PcPosFactory.SetCom(portName);

                _PcPosFactory.Initialization(ResponseLanguage.Farsi, timeout, AsyncType.Completed);
                this.initialized = true;
            }
        }
       

        void _PcPosFactory_PosResultReceived(SSP1126.PcPos.Infrastructure.PosResult posResult)
        {
            Response r = new Response();

            // A null result still produces a Response, but with default values and no PosType.
            if(posResult != null)
            {
                // Empty numeric fields become 0 instead of being parsed. A response code of "00"
                // gives ErrorCode 0 and Success true, while "51" gives ErrorCode 51 and Success
                // false.
                r.Amount = string.IsNullOrEmpty(posResult.ReqAmount) ? 0 : decimal.Parse(posResult.ReqAmount);
                r.CardNumber = posResult.CardNumberMask ?? "";
                r.DateTime = posResult.TxnDate ?? "";
                r.ErrorCode = string.IsNullOrEmpty(posResult.ResponseCode) ? 0 : int.Parse(posResult.ResponseCode);
                r.ErrorDescription = posResult.ResponseDescription ?? "";
                r.PosType = PosType.BankSaman;
                r.Success = posResult.ResponseCode == "00";
                r.TerminalNumber = posResult.TerminalId ?? "";
                r.TrackingNumber = posResult.TraceNumber ?? "";
            }
            
            // The factory is disposed before the event is raised, so a handler may start the next
            // purchase right away.
            DisposePcPos();
            ResponseEvent(PosType.BankSaman, r);
        }

        

        void _PcPosFactory_CardSwiped(SSP1126.PcPos.Infrastructure.PosResult posResult)
        {

        }

        public void PurchaseAsync(decimal amount)
        {
            Initialize();
            // InvariantCulture keeps a dot as the decimal separator, so 1500.5 is sent as "1500.5"
            // whatever the machine's locale.
            _PcPosFactory.PcStarterPurchase(amount.ToString(CultureInfo.InvariantCulture), string.Empty, additionalData, "",null,null,null,-1,null,-1);
        }
       
        public bool CancelPurchase()
        {
            try
            {
                // Returns false only if disposing throws. With no live factory, it returns true
                // without doing anything.
                DisposePcPos();
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        private void DisposePcPos()
        {
            if (initialized)
            {
                if (_PcPosFactory != null)
                {
                    _PcPosFactory.Dispose();
                }
                initialized = false;
            }
        }
    }
}
