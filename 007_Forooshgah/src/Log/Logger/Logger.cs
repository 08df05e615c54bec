/*
 * Defines the log record and a singleton dispatcher that passes each record to every logger type
 * listed in configuration. LogData builds its final Message text when it is constructed.
 * LogManager's static constructor creates the one instance, which reads
 * ConfigurationManger.GetLoggers() and creates an object of each listed type that implements
 * ILogger. The log methods set the record's Type and call the loggers on a thread-pool task,
 * catching every exception, so log calls do not throw into the caller.
 */
using IO = System.IO;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Reflection;
using System.Configuration;
using System.ComponentModel;
using Forooshgah.Common;
using Arash;

namespace Forooshgah.Log.Logger
{
    [Serializable]
    public class LogData
    {
        public LogData(string logID, string methodName, string message, string stackTrace = null)
        {
            if (string.IsNullOrEmpty(methodName))
                Message = CreateMessage(methodName, message);
            else
                Message = message;
            Message = AppendLogIdToMessage(Message, logID);
            // The final text is the date, a 12-hour time without AM/PM and the ID-prefixed
            // message; for example, at 14:05:09 with ID "12" and text "x" it ends in "02:05:09 12
            // x".
            Message = string.Format("{0} {1} {2}", PersianDate.Today, DateTime.Now.ToString("hh:mm:ss"), Message);

        }

        /// <summary>
        /// This form skips method-name handling and only adds the ID and timestamp prefix.
        /// </summary>
        public LogData(string logID, string message)
        {
            Message = AppendLogIdToMessage(message, logID);
            Message = string.Format("{0} {1} {2}", PersianDate.Today, DateTime.Now.ToString("hh:mm:ss"), Message);
        }

        public string LogID { get; set; }

        public LogType Type { get; set; }

        public DateTime Date { get; set; }

        public string Message { get; set; }

        public string MethodName { get; set; }

        /// <summary>
        /// Returns a fixed placeholder when both parts are empty and the message alone when only
        /// the method name is empty; otherwise it returns "MethodName =&gt; m Message =&gt; t".
        /// </summary>
        private string CreateMessage(string methodName, string message)
        {
            #region CheckMethodName
            if (string.IsNullOrEmpty(methodName) &&
                string.IsNullOrEmpty(message))
                return "Log Message is Empty";
            else if (string.IsNullOrEmpty(methodName) && !string.IsNullOrEmpty(message))
                return message;
            else
                return ("MethodName => " + methodName + " Message => " + message);
            #endregion
        }

        private string AppendLogIdToMessage(string message, string logID)
        {

            // A null logID puts the literal "100000" in place of the ID, before the text.
            if (logID == null)
                return "100000 " + message;
            else
            {
                // An empty (non-null) logID still adds the separating space, so the text starts
                // with a blank.
                return logID + " " + message;
            }
        }
    }

    /// <summary>
    /// Configuration entry for one logger. Both attributes must be present, and CustomTypeConverter
    /// turns the type text into a Type.
    /// </summary>
    public class LogElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)base["name"]; }
            set { base["name"] = value; }
        }
        [ConfigurationProperty("type", IsRequired = true)]
        [TypeConverter(typeof(CustomTypeConverter))]
        public Type Type
        {
            get { return (Type)base["type"]; }
            set { base["type"] = value; }
        }
    }

    public class LogManager
    {
        /// <summary>
        /// Filled once in the private constructor; after that it is only read, by the tasks that
        /// the log methods start.
        /// </summary>
        private readonly List<ILogger> _loggers;

        private static LogManager _instance;

        /// <summary>
        /// Builds the single instance before the class is first used; the private constructor stops
        /// other code from creating more.
        /// </summary>
        static LogManager()
        {
            _instance = new LogManager();

        }

        private LogManager()
        {
            // Any failure, including a listed type whose constructor throws, ends the loop.
            // Loggers added before it stay, later ones are skipped, and no error is reported.
            try
            {
                _loggers = new List<ILogger>();

                var loggerSection = ConfigurationManger.GetLoggers();
                if (loggerSection == null || !loggerSection.Any())
                    return;

                loggerSection.ToList().ForEach(log =>
                {
                    // Entries with no type, or with a type that does not implement ILogger, are
                    // skipped; each added type needs a public parameterless constructor for
                    // Activator.CreateInstance.
                    if (log.Type != null && typeof(ILogger).IsAssignableFrom(log.Type))
                        _loggers.Add((ILogger)Activator.CreateInstance(log.Type));
                });
            }
            catch (Exception)
            { }


        }

        public static LogManager Instance { get { return _instance; } }

        /// <summary>
        /// Because the method is async void, callers cannot await it; the await lets the catch also
        /// take exceptions that any logger throws on the worker task.
        /// </summary>
        public async void LogInfo(LogData value)
        {
            try
            {
                value.Type = LogType.Information;
                await Task.Factory.StartNew(() =>
                {
                    foreach (var logger in _loggers)
                    {
                        logger.LogInfo(value);
                    }

                });
            }
            catch (Exception)
            { }
        }

        public async void LogWarning(LogData value)
        {
            try
            {
                value.Type = LogType.Warning;
                await Task.Factory.StartNew(() =>
                {

                    _loggers.ForEach(logger => logger.LogError(value));

                });
            }
            catch (Exception)
            { }
        }

        public async void LogError(LogData value)
        {
            try
            {
                value.Type = LogType.Error;
                await Task.Factory.StartNew(() =>
                {

                    _loggers.ForEach(logger => logger.LogError(value));

                });
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Behaves like LogError: it marks the record as Error and passes it to each logger's
        /// LogError.
        /// </summary>
        public async void ForooshgahLog(LogData value)
        {
            try
            {
                value.Type = LogType.Error;
                await Task.Factory.StartNew(() =>
                {

                    _loggers.ForEach(logger => logger.LogError(value));

                });
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Because LogInfo is async void, this task completes once LogInfo has started its own
        /// worker task, not when the loggers have finished writing.
        /// </summary>
        public async Task LogInfoAsync(LogData value)
        {
            await Task.Factory.StartNew((() => LogInfo(value)));
        }

        public async Task LogWarningAsync(LogData value)
        {
            await Task.Factory.StartNew((() => LogWarning(value)));
        }

        public async Task LogErrorAsync(LogData value)
        {
            await Task.Factory.StartNew((() => LogError(value)));
        }
    }
}
