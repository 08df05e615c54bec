namespace PosManager
{
	/// <summary>
	/// A terminal's answer to a purchase, in the same form for every bank.
	/// </summary>
	public class Response
	{
		public PosType PosType { get; set; }
		public bool Success { get; set; }
		public decimal Amount { get; set; }
		public string CardNumber { get; set; }
		public string DateTime { get; set; }
		public string ReferenseNumber { get; set; }
		public string TrackingNumber { get; set; }
		public string TerminalNumber { get; set; }
		public int ErrorCode { get; set; }
		public string ErrorDescription { get; set; }
	}
}
