/*
 * Adapts any object that has a public Debug method by looking that method up through reflection on
 * every call and invoking it with the message.
 */
namespace Commons.Foundation
{
	using System.Reflection;

	public class LoggerAdapterStub : ILoggerAdapter
	{
		private object logger;

		public LoggerAdapterStub(object logger)
		{
			this.logger = logger;
		}

		public void Debug(string message)
		{
			var method = logger.GetType().GetMethod("Debug");
			method.Invoke(logger, new object[] { message });
		}
	}
}
