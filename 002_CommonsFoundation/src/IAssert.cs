namespace Commons.Foundation
{

	/// <summary>
	/// Just parameter/State validation class, Not a testing framework.
	/// </summary>
	public interface IAssert
	{
		/// <summary>
		/// For argument and state checks.
		/// </summary>
		void Fail(string format, params object[] parameters);

		/// <summary>
		/// Compares an expected with an actual value and reports a formatted message.
		/// </summary>
		void AreEqual(object expected, object actual, string messsage, params object[] parameters);
	}
}
