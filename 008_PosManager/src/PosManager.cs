using System;
using System.Collections.Generic;
using System.Net;

namespace PosManager
{
	/// <summary>
	/// Keeps one adapter per bank, made by that bank's Setup call, and hands each purchase to the
	/// adapter of the bank asked for. Every adapter's answer comes out through ResponseEvent. Cancel
	/// goes to the adapter last set up or used.
	/// </summary>
	public class PosManager
	{
		private readonly Dictionary<PosType, IPos> poses = new Dictionary<PosType, IPos>();
		private IPos current;

		public event ResponseEventDelegate ResponseEvent;

		private void Setup(PosType posType, IPos pos)
		{
			pos.ResponseEvent += (type, response) => ResponseEvent?.Invoke(type, response);
			poses[posType] = current = pos;
		}

		public void SetupBankMellatPos(IPAddress ip, int port, int timeout) { Setup(PosType.BankMellat, new BankMellat(ip, port, timeout)); }
		public void SetupBankMellatPos(string portName, string baudRate, int timeout) { Setup(PosType.BankMellat, new BankMellat(portName, baudRate, timeout)); }
		public void SetupBankMelliPos(IPAddress ip, int port, int timeout) { Setup(PosType.BankMelli, new BankMelli(ip, port, timeout)); }
		public void SetupBankMelliPos(string portName, string baudRate, int timeout) { Setup(PosType.BankMelli, new BankMelli(portName, baudRate, timeout)); }
		public void SetupBankAyandehPos(IPAddress ip, int port, int timeout) { Setup(PosType.BankAyandeh, new BankAyandeh(ip, port, timeout)); }
		public void SetupBankAyandehPos(string portName, string baudRate, int timeout) { Setup(PosType.BankAyandeh, new BankAyandeh(portName, baudRate, timeout)); }
		public void SetupBankSamanPos(IPAddress ip, int port, int timeout) { Setup(PosType.BankSaman, new BankSaman(ip, port, timeout)); }
		public void SetupBankSamanPos(string portName, int timeout) { Setup(PosType.BankSaman, new BankSaman(portName, timeout)); }
		public void SetupBankShahrPos(IPAddress ip, int timeout) { Setup(PosType.BankShahr, new BankShahr(ip, timeout)); }
		public void SetupBankShahrPos(string portName, string baudRate, int timeout) { Setup(PosType.BankShahr, new BankShahr(portName, baudRate, timeout)); }
		public void SetupBankSepahPos(string portName, string baudRate, int timeout) { Setup(PosType.BankSepah, new BankSepah(portName, baudRate, timeout)); }
		public void SetupBankParsianPos(int port, string ip) { Setup(PosType.BankParsian, new BankParsian(port, ip)); }
		public void SetupBankParsianPos(string portName) { Setup(PosType.BankParsian, new BankParsian(portName)); }
		public void SetupBankEghtesadNovinPos(int port, string ip) { Setup(PosType.BankEghtesadNovin, new BankEghtesadNovin(port, ip)); }
		public void SetupBankEghtesadNovinPos(string portName) { Setup(PosType.BankEghtesadNovin, new BankEghtesadNovin(portName)); }
		public void SetupBankPasargadPos(int port, string ip) { Setup(PosType.BankPasargad, new BankPasargad(port, ip)); }
		public void SetupBankPasargadPos(string portName) { Setup(PosType.BankPasargad, new BankPasargad(portName)); }
		public void SetupBankSaderatPos(int port, string ip) { Setup(PosType.BankSaderat, new BankSaderat(port, ip)); }
		public void SetupBankSaderatPos(string portName) { Setup(PosType.BankSaderat, new BankSaderat(portName)); }
		public void SetupBankKeshavarziPos(int port, string ip) { Setup(PosType.BankKeshavarzi, new BankKeshavarzi(port, ip)); }
		public void SetupBankKeshavarziPos(string portName) { Setup(PosType.BankKeshavarzi, new BankKeshavarzi(portName)); }

		/// <summary>
		/// No adapter for Iran Kish is in this library.
		/// </summary>
		public void SetupIranKishPos(string serialNumber, string merchantNumber, string terminalNumber, string portName, int timeout) { throw NotSupported(PosType.IranKish); }

		/// <summary>
		/// No adapter for Sepehr is in this library.
		/// </summary>
		public void SetupSepehrPos(IPAddress ip, int port) { throw NotSupported(PosType.SepehrPos); }
		public void SetupSepehrPos(string portName) { throw NotSupported(PosType.SepehrPos); }

		private static NotSupportedException NotSupported(PosType posType)
		{
			return new NotSupportedException("کارت خوان " + posType + " پشتیبانی نمی شود");
		}

		/// <summary>
		/// Starts a purchase on the bank's adapter. False when that bank has not been set up. An
		/// adapter's error comes back through ResponseEvent as an unsuccessful Response.
		/// </summary>
		public bool PurchaseAsync(PosType posType, decimal amount)
		{
			if (!poses.TryGetValue(posType, out current))
			{
				return false;
			}
			try
			{
				current.PurchaseAsync(amount);
			}
			catch (Exception exception)
			{
				ResponseEvent?.Invoke(posType, new Response { PosType = posType, ErrorDescription = exception.Message });
			}
			return true;
		}

		public bool CancelPurchase()
		{
			return current != null && current.CancelPurchase();
		}

		public bool CancelAvailable
		{
			get { return current != null && current.CancelAvailable; }
		}
	}
}
