namespace Commons.Foundation
{
	using System.Diagnostics;

	/// <summary>
	/// Logger adapter implementation using Debug output
	/// </summary>
	public class DebugLoggerAdapter : ILoggerAdapter
	{
		/// <summary>
		/// Fallback adapter used when no logging assembly can be loaded.
		/// </summary>
		public void Debug(string message)
		{
			System.Diagnostics.Debug.WriteLine(message);
		}
	}
}
