/*
 * Connects a PosInterface terminal to IPos and passes itself as the handler of each asynchronous
 * payment. The library calls OnTransactionDone with the result, which becomes a Response raised
 * through ResponseEvent. It also calls OnFinish, which clears initialized so the next
 * PurchaseAsync reruns InitLAN or InitSerial.
 */
using System;
using PosInterface;

namespace PosManager
{
	public class BankKeshavarzi : IPos, ITransactionDoneHandler
	{
		int PortNum;
		string IP;
		string PortName;
		bool isLanConnection;
		PCPos pos = null;
		bool initialized = false;

		public event ResponseEventDelegate ResponseEvent;
		private decimal price;
		int BaudRate;

		public bool CancelAvailable
		{
			get { return false; }
		}

		public BankKeshavarzi(int port, string ip)
		{
			// The LAN connection always uses port 17000.
			PortNum =17000;
			IP = ip;
			isLanConnection = true;
			BaudRate = 115200;
			pos = new PCPos();
		}

		public BankKeshavarzi(string portName)
		{
			PortName = portName;
			isLanConnection = false;
			BaudRate = 115200;
			pos = new PCPos();
		}


		public bool CancelPurchase()
		{
			return false;
		}

		public void PurchaseAsync(decimal amount)
		{
			if (!initialized)
			{
				Initialize();
			}
			if (initialized)
			{
				this.price = amount;
				pos.DoASyncPayment(price.ToString(), "", "", DateTime.Now, this);
			}
		}

		private void Initialize()
		{
			if (!initialized)
			{
				if (isLanConnection)
				{
					pos.InitLAN(IP, PortNum);
				}
				else
				{
					pos.InitSerial(PortName, BaudRate);
				}
				initialized = true;
			}
		}

		public void OnTransactionDone(TransactionResult result)
		{
			String txnDetail = result.ToString();
			Response response = new Response();
			// ErrorCode 0 alone marks success. On failure, the library's code and message are
			// copied through.
			response.Success = (result.ErrorCode == 0);
			if (response.Success)
			{
				response.Amount = Convert.ToDecimal(result.PaymentAmount);
				response.CardNumber = result.CardNumber;
				response.DateTime = result.DateTime;
				response.ReferenseNumber = result.RRN;
				response.TrackingNumber = result.Stan;
				response.TerminalNumber = result.TerminalId;
			}
			else
			{
				response.ErrorCode = result.ErrorCode;
				response.ErrorDescription = result.ErrorMsg;
			}
			// Raised without a null check, so a handler must already be subscribed.
			ResponseEvent(PosType.BankKeshavarzi, response);
		}

		public void OnFinish(string message)
		{
			initialized = false;
		}
	}
}
