/*
 * Exposes the static char classification and case methods as extensions, so they can be chained on
 * a character. Each one only forwards to the matching char method.
 */
using System.Linq.Expressions;
using System;

namespace Commons.Foundation
{
    public static class CharExtensions
    {
        public static bool IsNumber(this char ch)
        {
            return char.IsNumber(ch);
        }
        public static bool IsLower(this char ch)
        {
            return char.IsLower(ch);
        }
        public static bool IsUpper(this char ch)
        {
            return char.IsUpper(ch);
        }
        /// <summary>
        /// ToUpper and ToLower follow the casing rules of the current culture.
        /// </summary>
        public static Char ToUpper(this Char ch)
        {
            return char.ToUpper(ch);
        }
        public static Char ToLower(this Char ch)
        {
            return char.ToLower(ch);
        }
        public static bool IsLetter(this Char ch)
        {
            return char.IsLetter(ch);
        }
        public static bool IsLetterOrDigit(this Char ch)
        {
            return char.IsLetterOrDigit(ch);
        }
    }
}
