/*
 * Rewrites exception text by replacing names listed in an XML map file: each child element of the
 * map's root gives a Value to find and a Name to put in its place. CurrentMap holds the default
 * map path, which ExceptionHandler sets from the component name.
 */
using System;
using System.Xml;
using System.IO;

namespace Commons.Foundation
{
    public class ExceptionDeobfuscator
    {
        public static string CurrentMap;

        public static string GetStackTrace(Exception exception)
        {
            return GetStackTrace(exception, CurrentMap);
        }

        public static string GetStackTrace(Exception exception, string mapping)
        {
            return Deobfuscate(exception.StackTrace, mapping);
        }

        public static string Deobfuscate(string text)
        {
            return Deobfuscate(text, CurrentMap);
        }

        /// <summary>
        /// The text comes back unchanged when either argument is null, the map file does not exist,
        /// or the text has none of the markers that the method below checks for.
        /// </summary>
        public static string Deobfuscate(string text, string mapping)
        {
            if (mapping != null && text != null)
                if (IsObfuscated(text) && File.Exists(mapping))
                {
                    XmlDocument document = new XmlDocument();
                    // With no resolver, external resources referenced by the map file are not
                    // loaded.
                    document.XmlResolver = null;
                    document.Load(mapping);

                    // Replacements run in document order over the whole text, so a later entry
                    // also sees the output of earlier ones.
                    foreach (XmlElement element in document.DocumentElement.ChildNodes)
                        text = text.Replace(element.Attributes["Value"].Value, element.Attributes["Name"].Value);

                    return text;
                }

            return text;
        }

        public static bool IsObfuscated(string text)
        {
            return text.Contains("at x") || text.Contains("'x") || text.StartsWith("x");
        }
    }
}
