/*
 * Splits text into words with the same body as StringUtil.GetWords. Each space-separated part is
 * kept whole if it is all uppercase; otherwise it is cut at the positions where the boundary
 * predicate returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Commons.Foundation
{
    public class StringWordsUtil
    {
        public static List<string> GetWords(string str)
        {
            string[] strs = str.Split(' ');
            return strs.SelectMany(part => {
                // Empty parts from repeated spaces pass this test and come back as empty words.
                if (part.All(c => c.IsUpper())) return new List<string> { part };

                List<int> indices = part.GetIndices(
                        (c, prevChar, nextChar) =>
                        {
                            // A digit starts a word only when the previous character is not a
                            // digit, so in "v12" the predicate fires at "1" and not at "2".
                            if (c.IsNumber()) return !prevChar.IsNumber();
                            if (c == '.') return true;
                            if (c.IsUpper())
                            {
                                // An uppercase letter right after a digit starts a word, as the
                                // "D" in "3D" does.
                                if (prevChar == 0 || prevChar.IsNumber()) return true;
                                if (nextChar.IsLower() || prevChar.IsLower()) return true;
                            }
                            return false;
                        }
                    ).ToList();
                // No boundary found means the part is one word.
                if (indices.Count == 0) return new List<string> { part };
                // A leading lowercase run is a word too.
                if (indices[0] != 0) indices.Insert(0, 0);

                return indices.Combine((startIndex, endIndex) => part.Substring(startIndex, endIndex - startIndex), part.Length).ToList();
            }).ToList();
        }
    }
}
