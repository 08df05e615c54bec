namespace Commons.Foundation
{
	/// <summary>
	/// Lets callers read the running test's identity without depending on one framework.
	/// </summary>
	public interface ITestingFrameworkAdapter
	{
		/// <summary>Get the name of the current test method.</summary>
		string GetCurrentTest();

		/// <summary>Get the name of the current fixture class.</summary>
		string GetCurrentFixture();

		/// <summary>Get the namespace of the current fixture class.</summary>
		string GetCurrentNamespace();
	}
}
