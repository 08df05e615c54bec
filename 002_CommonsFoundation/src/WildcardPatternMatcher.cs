/*
 * Decides whether a name matches an expression by trying three tests in order: exact equality, a
 * PascalCase abbreviation match, then a case-insensitive regex built from "*" wildcards. The first
 * test that succeeds wins.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Commons.Foundation
{
    public class WildcardPatternMatcher
    {
        public bool AreMatch(string name, string expression)
        {
            if (name == expression) return true;
            if (AreMatchByPacalCasePattern(name, expression)) return true;
            return AreMatchByStarPattern(name, expression);
        }

        protected string[] SeperateByPascalCase(string pascalCaseString)
        {
            ArrayList list = new ArrayList();
            string part = "";
            for (int i = 0; i < pascalCaseString.Length; i++)
            {
                string ch = pascalCaseString[i].ToString() ?? "";
                // A character counts as uppercase when ToUpper leaves it unchanged, so digits also
                // start parts: "Get2Items" becomes "Get", "2", "Items". A leading lowercase run
                // forms its own part.
                if (ch.ToUpper() == ch)
                {
                    if (part != "") list.Add(part);
                    part = "";
                }
                part += pascalCaseString[i];
            }
            if (part != "") list.Add(part);
            return (string[]) list.ToArray(typeof (string));
        }

        bool AreMatchByPacalCasePattern(string name, string expression)
        {
            string[] expressionParts = SeperateByPascalCase(expression);
            string[] parts = SeperateByPascalCase(name);
            bool matched = false;
            // Each expression part must be a prefix of the name part at the same position. "GeIt"
            // matches "GetItems" because "Ge" starts "Get" and "It" starts "Items". Extra trailing
            // name parts are allowed, and an empty expression never sets matched.
            for (int i = 0, j = 0; j < expressionParts.Length && i < parts.Length; j++)
            {
                if (i < parts.Length && parts[i].StartsWith(expressionParts[j])) i++;
                else break;
                // Set only once every expression part has matched in order.
                if (j == expressionParts.Length - 1) matched = true;
            }
            return matched;
        }

        bool AreMatchByStarPattern(string name, string expression)
        {
            // Only dots are escaped; any other regex metacharacter in the expression keeps its
            // regex meaning.
            expression = expression.Replace(".", "\\.");
            // The pattern is anchored only at the start, so "Item" matches "Items" and "Get*"
            // matches "GetItems".
            expression = "^" + expression.Replace("*", ".*");
            Regex regex = new Regex(expression, RegexOptions.IgnoreCase);

            return regex.IsMatch(name);
        }
    }
}
