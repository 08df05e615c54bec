/*
 * Connects a PcPosBusiness terminal, over LAN or COM port, to IPos. PurchaseAsync creates the
 * PcPosBusiness once and clears its previous sale data. On every call it applies amount, timeouts
 * and connection settings, then starts an asynchronous sale. PcPos_OnSaleResult later fills the
 * shared response field and raises ResponseEvent. Each PurchaseAsync replaces that field first, so
 * the handler writes into the object created for the latest sale. Cancelling calls
 * AbortPcPosOperation.
 */
using System;
using Sadad.PcPos.Core;
using System.Net.Sockets;
using System.Net;

namespace PosManager
{
	class BankMelli : IPos
	{

		private bool initialized = false;
		IPAddress ip = null;
		int timeout;
		int lanPort;
		string portName;
		string baudRate;
		bool isLanConnection = false;
		public PcPosBusiness PcPos;
		public PcPosDiscovery SearchPos = new PcPosDiscovery();
		/// <summary>
		/// Both arrays are given to PcPos on every sale. Only the first responseTimeout entry
		/// changes: the serial constructor sets it from timeout, while LAN keeps 120000.
		/// </summary>
		int[] retryTimeOut = { 5000, 5000, 5000 };
		int[] responseTimeout = { 120000, 5000, 5000 };
		public event ResponseEventDelegate ResponseEvent;
		private Response response = new Response();

		public bool CancelAvailable
		{
			get
			{
				return true;
			}
		}

		public BankMelli(string portName, string baudRate, int timeout)
		{
			isLanConnection = false;
			this.portName = portName;
			this.baudRate = baudRate;
			this.timeout = timeout;
			this.responseTimeout[0] = this.timeout;
		}

		public BankMelli(IPAddress ip, int port, int timeout)
		{
			this.ip = ip;
			lanPort = port;
			this.timeout = timeout;
			isLanConnection = true;
		}

		private void Initialize()
		{
			if (!initialized)
			{
				CreatePcPosObject();
				PcPos.ClearAmount();
				PcPos.ClearBillInfo();
				PcPos.ClearCardInfo();
				PcPos.ClearMultiMerchantsData();
				PcPos.ClearMultiSaleId();
				PcPos.ClearOrderId();
				PcPos.ClearSaleId();

				initialized = true;
			}
		}

		public void PurchaseAsync(decimal amount)
		{
			if (!initialized)
			{
				Initialize();
			}
			if (initialized)
			{
				try
				{
					response = new Response();
					CreatePcPosObject();
					PcPos.ClearAmount();
					PcPos.ClearBillInfo();
					PcPos.ClearCardInfo();
					PcPos.ClearMultiMerchantsData();
					PcPos.ClearMultiSaleId();
					PcPos.ClearOrderId();
					PcPos.ClearSaleId();
					PcPos.Amount = amount.ToString();
					PcPos.RetryTimeOut = retryTimeOut;
					PcPos.ResponseTimeOut = responseTimeout;
					if (isLanConnection)
					{
						PcPos.Ip = ip.ToString();
						PcPos.Port = lanPort;
						PcPos.ConnectionType = PcPosConnectionType.Lan;
					}
					else
					{
						PcPos.ComPortName = portName;
						PcPos.ConnectionType = PcPosConnectionType.Com;
					}
					PcPos.AsyncSaleTransaction();
				}
				catch (Exception ex)
				{
					// When this fails, the message is stored and reported through ResponseEvent.
					response.Success = false;
					response.ErrorDescription = ex.Message;
					if (ResponseEvent != null)
					{
						ResponseEvent(PosType.BankMelli, response);
					}
				}
			}
		}

		private void PcPos_OnSaleResult(object sender, PosResult e)
		{
			try
			{
				// Both "0" and "00" count as success.
				response.Success = (e.ResponseCode == "0" || e.ResponseCode == "00");
				decimal amount;
				// A non-numeric amount leaves Amount at its default value.
				if (decimal.TryParse(e.Amount, out amount))
				{
					response.Amount = amount;
				}
				response.CardNumber = e.CardNo;
				response.DateTime = e.TransactionDate + " " + e.TransactionTime;
				response.ReferenseNumber = e.Rrn;
				response.TrackingNumber = e.TransactionNo;
				response.TerminalNumber = e.TerminalId;
				if (!response.Success)
				{
					// Status and code message are joined by a newline, then leading and trailing
					// CR and LF are trimmed. An empty code message therefore leaves just the
					// status.
					response.ErrorDescription = e.PcPosStatus + Environment.NewLine + e.ResponseCodeMessage;
					response.ErrorDescription = response.ErrorDescription.Trim('\r', '\n');
				}
			}
			catch (Exception ex)
			{
				response.ErrorDescription = ex.Message;
			}
			// Raised even after an exception in the mapping above, and without the null check
			// PurchaseAsync uses, so a handler must be subscribed.
			ResponseEvent(PosType.BankMelli, response);
		}

        public bool CancelPurchase()
        {
            // Needs PcPos to exist, which happens only after the first PurchaseAsync.
            PcPos.AbortPcPosOperation();

            return true;
        }


        private void CreatePcPosObject()
		{
			// Creating the object once keeps OnSaleResult subscribed only once, even though this
			// runs on every purchase.
			if (PcPos == null)
			{
				PcPos = new PcPosBusiness();
				this.PcPos.OnSaleResult += new EventHandler<PosResult>(PcPos_OnSaleResult);
			}
		}
	}
}
