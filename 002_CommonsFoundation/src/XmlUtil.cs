/*
 * Pretty-prints XML nodes or strings with a chosen indent, and builds configured XmlWriters.
 * Format collapses empty elements across the whole owning document. When formatting the root
 * element, it also prepends an XML declaration if missing and writes the entire document. Both
 * changes modify the caller's document in place. The string overloads parse into a new document
 * with external resolution disabled and format its root element.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace Commons.Foundation
{
    public static class XmlUtil
    {
        public static string FormatWithSpace(XmlNode node)
        {
            // Two spaces per nesting level; the tab variant uses one tab.
            return Format(node, ' ', 2);
        }

        public static string FormatWithTab(XmlNode node)
        {
            return Format(node, '\t', 1);
        }

        public static string FormatWithSpace(string xml)
        {
            var document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            return FormatWithSpace(document.DocumentElement);
        }

        public static string FormatWithTab(string xml)
        {
            var document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            return FormatWithTab(document.DocumentElement);
        }

        public static string Format(XmlNode node, char indentChar, int indentation, bool collapseEmptyTags = true, bool addXmlDeclaration = true)
        {
            XmlDocument document = node.OwnerDocument;

            // Collapsing starts at the document root, not at node, so a node elsewhere in the tree
            // sees the whole document changed.
            if(collapseEmptyTags) CollapseEmptyTags(document.DocumentElement);
            if (addXmlDeclaration && document.DocumentElement == node)
            {
                // The declaration is added only if the document does not already start with one.
                if (!(document.ChildNodes[0] is XmlDeclaration))
                    document.PrependChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
                // Writing the document instead of the root element makes the declaration part of
                // the output.
                node = document;
            }

            var stringWriter = new StringWriter();
            var xmlTextWriter = new XmlTextWriter(stringWriter) { 
                Formatting = Formatting.Indented, 
                IndentChar = indentChar, 
                Indentation = indentation 
            };

            node.WriteTo(xmlTextWriter);
            string text = stringWriter.ToString();
            return text;
        }

        public static void CollapseEmptyTags(XmlNode element)
        {
            // InnerXml leaves out attributes, so "<a x='1'></a>" also becomes "<a x='1' />".
            if (element.InnerXml == "")
            {
                // The cast holds because callers pass the document element and the recursion
                // passes only XmlElement nodes.
                var elementX = (XmlElement)element;
                elementX.IsEmpty = true;
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                if(node is XmlElement) CollapseEmptyTags(node);
            }
        }

        /// <summary>
        /// Defaults to tab indentation.
        /// </summary>
        public static string Format(string xml)
        {
            return FormatWithTab(xml);
        }

        /// <summary>
        /// The XML declaration is omitted unless requested, and output is indented with
        /// indentChars.
        /// </summary>
        public static XmlWriter GetXmlWriter(TextWriter textWriter, string indentChars = "\t", bool addXmlDeclaration = false)
        {
            var settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = !addXmlDeclaration;
            settings.Indent = true;
            settings.IndentChars = indentChars;
            // The false argument means no byte-order mark is emitted.
            settings.Encoding = new UTF8Encoding(false);
            return XmlWriter.Create(textWriter, settings);
        }
    }
}
