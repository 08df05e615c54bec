/*
 * Independent string helpers: a common prefix, character counts, repetition with a separator,
 * callback-based replacement of delimited names, splitting into non-empty lines, and splitting
 * into words. The word split breaks at spaces and then at case, digit and dot boundaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Foundation
{
    public class StringUtil
    {
        public static string GetCommonPart(string str1, string str2)
        {
            int commonLength = 0;
            // Stops at the first differing character or at the shorter length, so "header" and
            // "heap" give "hea".
            while (commonLength < str1.Length && commonLength < str2.Length && str1[commonLength] == str2[commonLength])
                commonLength++;
            // A null argument throws on the Length access.
            return str1.Substring(0, commonLength);
        }

        public static int Count(string str, char ch)
        {
            int count = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == ch) count++;
            }
            return count;
        }

        /// <summary>
        ///  Repeat("-", " and ", 3)  ==> "- and - and -"
        /// </summary>
        public static string Repeat(string str, string seperator, int times)
        {
            // A times of zero or less skips the loop and returns "".
            string result = "";

            for (int i = 0; i < times; i++)
            {
                if (i != 0) result += seperator;
                result += str;
            }
            return result;
        }

        /// <summary>
        /// For "Hi $name$!" with delimiter "$", index is 3 and nextIndex is 8, so "name" is looked
        /// up and the six characters "$name$" are replaced by the result.
        /// </summary>
        public static string ReplaceProperties(string value, string delimiter, Func<string, string> getValue)
        {
            int index = value.IndexOf(delimiter);
            while (value.Contains(delimiter))
            {
                // The offsets assume a one-character delimiter. A delimiter with no closing
                // partner makes nextIndex -1, and Substring then throws.
                int nextIndex = value.IndexOf(delimiter, index + 1);
                string propertyName = value.Substring(index + 1, nextIndex - index - 1);
                value = value.Remove(index, nextIndex - index + 1);
                value = value.Insert(index, getValue.Invoke(propertyName));
                // The search restarts from the start of the string, so a replacement that itself
                // contains the delimiter is processed again.
                index = value.IndexOf(delimiter);
            }
            return value;
        }

        public static string[] GetLines(string str)
        {
            // Splitting on both characters makes "\r\n" produce an empty entry, which
            // RemoveEmptyEntries drops; blank lines vanish the same way.
            return str.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
        }

        public static List<string> GetWords(string str)
        {
            // Only single spaces separate parts, so two spaces in a row produce an empty part.
            string[] strs = str.Split(' ');
            return strs.SelectMany(part =>
            {
                // A fully uppercase part such as "XML" stays one word. An empty part also passes
                // the All test and is kept as an empty word.
                if (part.All(c => c.IsUpper())) return new List<string> { part };

                List<int> indices = part.GetIndices(
                        (c, prevChar, nextChar) =>
                        {
                            if (c.IsNumber()) return !prevChar.IsNumber();
                            if (c == '.') return true;
                            if (c.IsUpper())
                            {
                                // A prevChar of 0 is taken as the start of the part.
                                if (prevChar == 0 || prevChar.IsNumber()) return true;
                                // For "parseXMLFile" the predicate fires at "X" (after lowercase)
                                // and at "F" (before lowercase), but not at "M" or "L".
                                if (nextChar.IsLower() || prevChar.IsLower()) return true;
                            }
                            return false;
                        }
                    ).ToList();
                // A part with no boundary, such as "hello", is returned whole.
                if (indices.Count == 0) return new List<string> { part };
                // A leading lowercase run is a word too.
                if (indices[0] != 0) indices.Insert(0, 0);

                return indices.Combine((startIndex, endIndex) => part.Substring(startIndex, endIndex - startIndex), part.Length).ToList();
            }).ToList();
        }
    }
}
