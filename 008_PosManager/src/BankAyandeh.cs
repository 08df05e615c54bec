/*
 * Connects one payment terminal, reached over LAN or a serial port, to the IPos interface. The
 * constructors only store connection settings. Each PurchaseAsync call reruns Initialize, which
 * reapplies the LAN or COM setting and calls Initialization before the purchase starts. The result
 * arrives later in _PcPosFactory_PosResultReceived, which turns the PosResult into a Response and
 * raises ResponseEvent. Cancelling is not offered.
 */
using System;
using System.Collections.Generic;
using SSP1126.PcPos.Core;
using SSP1126.PcPos.BaseClasses;
using SSP1126.PcPos.Infrastructure;
using SSP1126.PcPos.Enums;
using System.IO.Ports;
using System.Net;

namespace PosManager
{
	public class BankAyandeh : IPos
	{
		/// <summary>
		/// PurchaseAsync clears this before every sale, so Initialize runs its whole setup each
		/// time.
		/// </summary>
		private bool initialized = false;

		IPAddress ip = null;
		int timeout;
		int lanPort;
		string portName;
		string baudRate;
		bool isLanConnection = false;


		public event ResponseEventDelegate ResponseEvent;

		public BankAyandeh(string portName, string baudRate, int timeout)
		{
			isLanConnection = false;
			this.portName = portName;
			this.baudRate = baudRate;
			this.timeout = timeout;
		}

		public BankAyandeh(IPAddress ip, int port, int timeout)
		{
			this.ip = ip;
			this.lanPort = port;
			this.timeout = timeout;
			isLanConnection = true;
		}

		PcPosFactory _PcPosFactory;

		private void Initialize()
		{
			if (!initialized)
			{
				// The null check creates the factory and its two event subscriptions once per
				// instance, so rerunning Initialize never delivers a result twice.
				if (_PcPosFactory == null)
				{
					_PcPosFactory = new PcPosFactory();
					_PcPosFactory.PosResultReceived += new SSPPosResultReceivedDelegate(_PcPosFactory_PosResultReceived);
					_PcPosFactory.CardSwiped += new SSPCardSwipedDelegate(_PcPosFactory_CardSwiped);
				}
				if (isLanConnection)
				{
					_PcPosFactory.SetLan(ip.ToString(), lanPort);
				}
				else//Serial
				{
					_PcPosFactory.SetCom(portName);
				}

				_PcPosFactory.Initialization(ResponseLanguage.EN, timeout, AsyncType.WithResonse);
				// This same XML text is passed as the third argument of every PcStarterPurchase
				// call.
				additionalData = "<?xml version=\"1.0\" encoding=\"utf-16\"?><List><print><item>123</item><value>a</value><alignment>0</alignment><receipttype>0</receipttype></print><print><item>456</item><value>c</value><alignment>1</alignment><receipttype>1</receipttype></print></List>";
				initialized = true;
			}
		}

		void _PcPosFactory_CardSwiped(PosResult posResult)
		{
		}

		void _PcPosFactory_PosResultReceived(PosResult posResult)
		{
			TransactionType transType = _PcPosFactory.GetTransactionType();
			Response response = new Response();
			response.PosType = PosType.BankAyandeh;
			// Only "00" counts as success. Any other code must be numeric text for int.Parse, e.g.
			// "05" gives ErrorCode 5.
			if (posResult.ResponseCode == "00")
			{
				response.Success = true;
				// PaidAmount must be numeric text.
				response.Amount = decimal.Parse(posResult.PaidAmount);
				response.CardNumber = posResult.CardNumberMask;
				response.DateTime = posResult.TxnDate;
				response.ReferenseNumber = posResult.RRN;
				response.TerminalNumber = posResult.TerminalId;
				response.TrackingNumber = posResult.TraceNumber;
			}
			else
			{
				response.ErrorCode = int.Parse(posResult.ResponseCode);
				response.ErrorDescription = posResult.ResponseDescription;
			}
			// A handler must already be subscribed, because the event is raised without a null
			// check.
			ResponseEvent(PosType.BankAyandeh, response);
		}

		public bool CancelPurchase()
		{
			return false;
		}

		public bool CancelAvailable
		{
			get
			{
				return false;
			}
		}

		string additionalData;
		public void PurchaseAsync(decimal amount)
		{
			initialized = false;
			Initialize();
			if (initialized)
			{
				_PcPosFactory.PcStarterPurchase(amount.ToString(), string.Empty, additionalData);
			}
		}
	}
}
