/*
 * Serializes an ExceptionInfo, including its chain of inner exceptions, into an XML document and
 * writes it to a .exc file in Folder. Save(ex) creates the folder if needed, derives the file name
 * from the exception's fields and time, and then calls Save(ex, filePath). That method builds the
 * XML through ToXDocument and FillElement.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Commons.Foundation
{
    public class ExceptionLogger
    {
        /// <summary>
        /// Static, so it changes the file names of every logger instance.
        /// </summary>
        public static bool MillisecondPrecisionInFileNames = false;
        public string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public string Save(ExceptionInfo ex)
        {
            if (!Directory.Exists(Folder))
                Directory.CreateDirectory(Folder);
            string filePath = GetDefaultFilePath(ex);
            Save(ex, filePath);
            return filePath;
        }
        public string GetDefaultFilePath(ExceptionInfo ex)
        {
            // The name is Assembly-Type-lowercased computer name-time, so ComputerName must not be
            // null. Two exceptions that match in these fields within the same time resolution map
            // to the same path.
            string time = DateTimeUtil.GetForFileName(ex.Time, MillisecondPrecisionInFileNames);
            return Path.Combine(Folder, ex.Assembly + "-" + ex.Type + "-" + ex.ComputerName.ToLower() + "-" + time + ".exc");
        }
        public void Save(ExceptionInfo ex, string filePath)
        {
            var xDocument = ToXDocument(ex);
            xDocument.Save(filePath);
        }
        internal XDocument ToXDocument(ExceptionInfo ex)
        {
            XDocument xDocument = XDocument.Parse(@"<ExceptionInfo />");
            FillElement(ex, xDocument.Root);
            return xDocument;
        }
        /// <summary>
        /// Null fields produce no element. InnerException is filled by recursion into a nested
        /// element, so the chain of inner exceptions becomes nested XML.
        /// </summary>
        private void FillElement(ExceptionInfo ex, XElement element)
        {
            SetValue(element, "Message", ex.Message);
            SetValue(element, "StackTrace", ex.StackTrace);
            SetValue(element, "Application", ex.Application);
            SetValue(element, "Assembly", ex.Assembly);
            SetValue(element, "ApplicationVersion", ex.ApplicationVersion);
            SetValue(element, "AssemblyVersion", ex.AssemblyVersion);
            SetValue(element, "Type", ex.Type);
            SetValue(element, "Time", ex.TimeString);

            if (ex.InnerException != null)
            {
                XElement innerException = XElement.Parse(@"<InnerException />");
                FillElement(ex.InnerException, innerException);
                element.Add(innerException);
            }

            SetValue(element, "Context", ex.Context);
            SetValue(element, "ComputerName", ex.ComputerName);
        }
        private void SetValue(XElement element, string elementName, string value)
        {
            if (value != null)
                element.SetElementValue(elementName, value);
        }

    }
}
