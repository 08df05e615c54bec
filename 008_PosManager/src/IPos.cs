namespace PosManager
{
	public delegate void ResponseEventDelegate(PosType posType, Response response);

	/// <summary>
	/// One bank's terminal adapter. The answer to a purchase comes back through ResponseEvent.
	/// </summary>
	public interface IPos
	{
		event ResponseEventDelegate ResponseEvent;

		bool CancelAvailable { get; }

		void PurchaseAsync(decimal amount);

		bool CancelPurchase();
	}
}
