/*
 * Writes application log messages through log4net to a size-rolling UTF-8 text file under the
 * user's temp folder, with all settings made in code. The constructor builds the layout and
 * appender, attaches them to the root of the default repository and marks it configured. The three
 * ILogger methods then pass LogData.Message to one static log4net logger that every instance
 * shares.
 */
using Forooshgah.Log.Logger;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System.Text;
using ILogger = Forooshgah.Log.Logger.ILogger;

namespace Forooshgah.Log.LogActivity
{
    public class ApplicationActivityLogger : ILogger
    {

        private static ILog _logger;

        public ApplicationActivityLogger()
        {
            Hierarchy h = (Hierarchy)log4net.LogManager.GetRepository();

            // Each entry is the message, a newline and a separator line; the header is written
            // when the file is opened and the footer when it is closed.
            PatternLayout patternLayout = new PatternLayout
            {
                Header = "**********[forooshgah Start Register Log]**********" + System.Environment.NewLine +
                         "____________________________________________________________________________" + System.Environment.NewLine,
                Footer = "**********[forooshgah Terminate Register Log]**********" + System.Environment.NewLine +
                         "____________________________________________________________________________" + System.Environment.NewLine,
                ConversionPattern = "%m %n____________________________________________________________________________%n"
            };
            patternLayout.ActivateOptions();


            var appName = "ForooshgahLog.log";

            // GetTempPath ends with a separator, so the file is
            // <temp>\forooshgah\ForooshgahLog.log; it rolls by size, keeping the current file plus
            // at most five 5 MB backups, and MinimalLock opens the file only for each write.
            var roller = new RollingFileAppender
            {
                AppendToFile = true,
                File = System.IO.Path.Combine(System.IO.Path.GetTempPath() + @"forooshgah", appName),
                Layout = patternLayout,
                MaxSizeRollBackups = 5,
                MaximumFileSize = "5MB",
                Encoding = Encoding.UTF8,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                StaticLogFileName = true,
                LockingModel = new FileAppender.MinimalLock()
            };
            roller.ActivateOptions();

            h.Root.AddAppender(roller);
            // With the root at Error, messages sent through Info and Warn fall below the threshold
            // and are not written.
            h.Root.Level = Level.Error;

            h.Configured = true;
            // The logger named after System.String has no level of its own, so it takes the root's
            // appender and level.
            _logger = log4net.LogManager.GetLogger(typeof(string));
        }

        public void LogError(LogData value)
        {
            _logger.Error(value.Message);
        }

        public void LogInfo(LogData value)
        {
            _logger.Info(value.Message);
        }

        public void LogWarning(LogData value)
        {
            _logger.Warn(value.Message);
        }
    }
}
