/*
 * Reports an exception by saving it as a file through an ExceptionLogger, then adds the written
 * path to the report properties under "ExceptionFilePath".
 */
using System;
using System.Collections;
using System.IO;

namespace Commons.Foundation
{
    public class FileSystemExceptionReporter : IExceptionReporter
    {
        private ExceptionLogger exceptionLogger;
        public string Folder
        {
            get { return exceptionLogger.Folder; }
            set { exceptionLogger.Folder = value; }
        }

        public FileSystemExceptionReporter()
        {
            exceptionLogger = new ExceptionLogger();
            // The setting, or "Exceptions" when it is absent, is combined with the application
            // base folder. A rooted setting value is used as it stands, since Path.Combine then
            // ignores the first part.
            string exceptionsFolderPart = Settings.System["ExceptionsFolder"] ?? "Exceptions";
            exceptionLogger.Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exceptionsFolderPart);
        }

        public void Report(ExceptionInfo ex, IDictionary properties, Exception exception)
        {
            string filePath = exceptionLogger.Save(ex);
            properties.Add("ExceptionFilePath", filePath);
        }
    }
}
