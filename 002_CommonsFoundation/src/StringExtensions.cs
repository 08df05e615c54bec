/*
 * Helpers for strings, character sequences and StringBuilder. They cut a string at the first or
 * last ordinal match of a separator, join or rebuild strings from sequences, convert an object to
 * a target type, and append formatted or indented lines. The builder methods return the same
 * builder so calls can be chained, and AddIndented hands its lines to AddLines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Commons.Foundation
{
    /// <summary>
    /// When the separator is not found, After/Before and AfterLast/BeforeLast return the whole string.
    /// </summary>
    public static class StringExtensions
    {
        public static string After(this string str, string separator)
        {
            // The ordinal search matches exact characters regardless of culture. For "a.b.c" and
            // ".", After gives "b.c" and Before gives "a", because both use the first match.
            int index = str.IndexOf(separator, StringComparison.Ordinal);
            return index < 0 ? str : str.Substring(index + separator.Length);
        }

        public static string Before(this string str, string separator)
        {
            int index = str.IndexOf(separator, StringComparison.Ordinal);
            return index < 0 ? str : str.Substring(0, index);
        }

        public static string AfterLast(this string str, string separator)
        {
            // Uses the last match instead: for "a.b.c" and ".", AfterLast gives "c" and BeforeLast
            // gives "a.b".
            int index = str.LastIndexOf(separator, StringComparison.Ordinal);
            return index < 0 ? str : str.Substring(index + separator.Length);
        }

        public static string BeforeLast(this string str, string separator)
        {
            int index = str.LastIndexOf(separator, StringComparison.Ordinal);
            return index < 0 ? str : str.Substring(0, index);
        }

        /// <summary>skipEmpty leaves out null and empty items.</summary>
        public static string Join(this IEnumerable<string> items, string separator, bool skipEmpty = false)
        {
            // The sequence is materialised once before string.Join. Without skipEmpty a null item
            // joins as an empty string, so ["a", null, "b"] with "," gives "a,,b"; with skipEmpty
            // it gives "a,b".
            return string.Join(separator, (skipEmpty ? items.Where(item => !string.IsNullOrEmpty(item)) : items).ToArray());
        }

        public static string ToStringValue(this IEnumerable<char> chars)
        {
            // Keeps the characters in their order, so "abc".Reverse() gives "cba".
            return new string(chars.ToArray());
        }

        /// <summary>Casts when the value already is a T, otherwise converts with Convert.ChangeType.</summary>
        public static T To<T>(this object value)
        {
            if (value == null || value is T)
                return (T)value;
            // Convert.ChangeType cannot target a Nullable type, so the underlying type is used.
            // For example, 5L.To<int?>() converts to int 5, which then boxes into int?.
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        public static StringBuilder Add(this StringBuilder sb, string format, params object[] args)
        {
            // With no args the format is appended verbatim, so text containing braces is not
            // parsed as a format. With args, ("{0} items", 3) appends "3 items" followed by a
            // newline.
            return sb.AppendLine(args.Length == 0 ? format : string.Format(format, args));
        }

        public static StringBuilder AddLines(this StringBuilder sb, IEnumerable<string> lines)
        {
            foreach (string line in lines)
                sb.AppendLine(line);
            return sb;
        }

        /// <summary>Adds every line of text with indent in front.</summary>
        public static StringBuilder AddIndented(this StringBuilder sb, string indent, string text)
        {
            // Each line from StringUtil.GetLines gets the indent prefixed and is appended as its
            // own line.
            return sb.AddLines(StringUtil.GetLines(text).Select(line => indent + line));
        }
    }
}
