/*
 * Static logging entry point whose static constructor chooses one ILoggerAdapter on first use and
 * keeps it for the life of the process. It looks up a logger type by reflection and creates an
 * instance of it. The instance is used directly when it implements ILoggerAdapter and is wrapped
 * in LoggerAdapterStub otherwise. DebugLoggerAdapter is the fallback when no type is found or
 * creation throws.
 */
namespace Commons.Foundation
{
	using System;
	using System.IO;
	using System.Reflection;

	public static class Logger
	{
		private static ILoggerAdapter loggerAdapter;

		public static void Debug(string format, params object[] args)
		{
			// Format follows String.Format rules, so any literal braces in format must be doubled.
			var message = String.Format(format, args);
			loggerAdapter.Debug(message);
		}

		static Logger()
		{
			Type loggerType = null;
			// When the executing assembly contains the marker type, the logger type is looked up
			// by a fixed name, first in this assembly and then in Commons.Logging.
			if (IsObfuscated(Assembly.GetExecutingAssembly()))
			{
				loggerType = Assembly.GetExecutingAssembly().GetType("x0661ecc8f1748c73.x8454976fb285ad13");
				if (loggerType == null)
				{
					// Look in the other assembly
					try
					{
						loggerType = Assembly.Load("Commons.Logging").GetType("x0661ecc8f1748c73.x8454976fb285ad13");
					}
					catch (Exception)
					{
						loggerType = null;
					}
				}
			}
			else if (File.Exists("Commons.Logging.dll"))
			{
				// Type.GetType with this overload returns null instead of throwing when the type
				// cannot be resolved, which leads to the fallback below.
				loggerType = Type.GetType("Commons.Logging.LogProxy, Commons.Logging");
			}

			if (loggerType != null)
			{
				try
				{
					var logger = Activator.CreateInstance(loggerType);
					if (logger is ILoggerAdapter)
					{
						loggerAdapter = (ILoggerAdapter)logger;
					}
					else
					{
						loggerAdapter = new LoggerAdapterStub(logger);
					}
				}
				catch (Exception ex)
				{
					loggerAdapter = new DebugLoggerAdapter();
					// The adapter is assigned before this call because Debug dereferences it.
					Debug("Coundn't use Commons.Logging because:\r\n{0}", ex.ToString());
				}
			}
			else
			{
				loggerAdapter = new DebugLoggerAdapter();
				Debug("Commons.Logging is not available. Using Debug for Logging.");
			}
		}

		private static bool IsObfuscated(Assembly assembly)
		{
			var attrubteType = assembly.GetType("Xenocode.Client.Attributes.AssemblyAttributes.ProcessedByXenocode");
			return attrubteType != null;
		}
	}
}
