namespace Commons.Foundation
{
	using System;
	using System.Collections;

	/// <summary>
	/// Reports a handled exception with extra properties.
	/// </summary>
	public interface IExceptionReporter
	{
		/// <summary>
		/// Report the exception.
		/// </summary>
		/// <param name="ex">The exception to be reported.</param>
		/// <param name="properties">Properties that should be add to the report.</param>
		/// <param name="exception">The exception that was handled before.</param>
		void Report(ExceptionInfo ex, IDictionary properties, Exception exception);
	}
}
