/*
 * Captures an exception as an XML-serializable record: message, stack trace, source assembly with
 * its loaded version, and type, with inner exceptions nested recursively. Message and stack trace
 * pass through the name map first. Only the outermost record also gets the application name and
 * version, the current time, the Diagnostics context joined with any "Context" entry in the
 * exception's Data, and the computer name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Globalization;
using System.Collections.Generic;

namespace Commons.Foundation
{
    public class ExceptionInfo
    {
        [XmlElement]
        public string Message;
        [XmlElement]
        public string StackTrace;
        [XmlElement]
        public string Application;
        [XmlElement]
        public string ApplicationVersion;
        [XmlElement]
        public string Assembly;
        [XmlElement]
        public string AssemblyVersion;
        [XmlElement]
        public string Type;
        /// <summary>
        /// Serialized under the element name Time; the typed Time property below is skipped by the
        /// serializer.
        /// </summary>
        [XmlElement("Time")]
        public string TimeString;

        [XmlIgnore]
        public System.DateTime Time
        {
            get
            {
                var cultureInfo = CultureInfo.InvariantCulture;
                // When the stored text contains this character it is parsed with the fa-IR
                // culture's date format instead of the invariant one.
                if (TimeString.Contains("ظ"))
                    cultureInfo = CultureInfo.GetCultureInfo("fa-IR");
                return System.DateTime.Parse(TimeString, cultureInfo.DateTimeFormat);
            }
            // Stored in the invariant culture's default date and time format.
            set { TimeString = value.ToString(CultureInfo.InvariantCulture); }
        }

        [XmlElement]
        public ExceptionInfo InnerException;
        [XmlElement]
        public string Context;
        [XmlElement]
        public string ComputerName;

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer.
        /// </summary>
        public ExceptionInfo() { }

        public ExceptionInfo(Exception exception, bool inner = false)
        {

            Message = ExceptionDeobfuscator.Deobfuscate(exception.Message);

            if (exception is System.Reflection.ReflectionTypeLoadException)
            {
                System.Reflection.ReflectionTypeLoadException typeLoadException = (System.Reflection.ReflectionTypeLoadException)exception;
                // Appends each loader error's message on its own line.
                foreach (Exception exp in typeLoadException.LoaderExceptions)
                    Message += "\r\n" + exp.Message;
            }
            else if (exception is FileNotFoundException)
            {
                FileNotFoundException exp = (FileNotFoundException)exception;
                // Appends the assembly binding log; a null log adds only the line break.
                Message += "\r\n" + exp.FusionLog;
            }

            // A leading line break is added, and a null trace becomes just that line break.
            StackTrace = "\r\n" + ExceptionDeobfuscator.Deobfuscate(exception.StackTrace);
            Assembly = exception.Source;
            // The version is found by matching Exception.Source against loaded assembly names, so
            // it is null when no loaded assembly has that name.
            AssemblyVersion = GetVersion(Assembly);

            if (!inner)
            {

                if (ExceptionHandler.CurrentComponent != null)
                    Application = ExceptionHandler.CurrentComponent;
                else
                {
                    Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
                    if (assembly != null)
                        Application = Path.GetFileNameWithoutExtension(assembly.Location);
                }
                // The version is taken before ExceptionHandler.Application may replace the name,
                // so it belongs to the component or entry assembly.
                ApplicationVersion = GetVersion(Application);
                Application = ExceptionHandler.Application ?? Application;
                Time = System.DateTime.Now;

                string exceptionContexts = exception.Data.Contains("Context") ? exception.Data["Context"].ToString() : null;
                string contexts = Diagnostics.GetAllString();
                // Joins the shared Diagnostics context and the exception's own context with ';',
                // e.g. "user=a" and "step=2" give "user=a;step=2"; either one alone is used as is.
                if (contexts != "")
                {
                    Context = contexts;
                    if (exceptionContexts != null)
                        Context += ";" + exceptionContexts;
                }
                else
                    Context = exceptionContexts;
                // A ComputerName entry in the exception's Data wins over the local machine name,
                // which is lowercased.
                ComputerName = exception.Data.Contains("ComputerName") ? exception.Data["ComputerName"].ToString() : Environment.MachineName.ToLower();
            }

            Type = exception.GetType().Name;
            if (exception.InnerException != null)
                InnerException = new ExceptionInfo(exception.InnerException, true);
        }

        string GetVersion(string assemblyName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (assembly.GetName().Name == assemblyName)
                    return assembly.GetName().Version.ToString();
            return null;
        }

        public override string ToString()
        {
            // The nested record prints through its own ToString, so the whole chain appears.
            return string.Format("{0}\r\n{1}\r\n{2}", Message, StackTrace, InnerException);
        }

        /// <summary>
        /// Yields each nested record from the first inner one downward, excluding this one.
        /// </summary>
        public IEnumerable<ExceptionInfo> GetInnerExceptions()
        {
            for (ExceptionInfo ex = this; ex.InnerException != null; ex = ex.InnerException)
            {
                yield return ex.InnerException;
            }
        }
    }
}
