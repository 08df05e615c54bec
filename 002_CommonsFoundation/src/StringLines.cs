/*
 * A list of text lines: it splits a string on line feeds and trims trailing carriage returns,
 * joins lines back with the platform line break, and can move matching lines to the top, after a
 * header line and its opening brace.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Commons.Foundation
{
    public class StringLines : System.Collections.Generic.List<string>
    {
        #region Constructors
        public StringLines()
            : base()
        {
        }

        public StringLines(string str)
        {
            // Splitting on LF and then trimming CR handles both LF and CRLF text; a trailing
            // newline yields a final empty line.
            string[] lines = str.Split('\n');
            foreach (string s in lines)
                Add(s.TrimEnd('\r'));
        }
        #endregion

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (string line in this)
                builder.AppendLine(line);
            // Every line, including the last, ends with Environment.NewLine.
            return builder.ToString();
        }

        /// <summary>
        /// Moves lines that start with start after leading spaces and tabs, and pass shouldBeMoved
        /// if given, to the top in their original order. They go after the first line if it starts
        /// with after, and also after a following "{" line. Example: ["namespace N", "{", "x",
        /// "using A;"] with start "using" and after "namespace" becomes ["namespace N", "{", "using
        /// A;", "x"].
        /// </summary>
        public void MoveToTop(string start, string after, Func<string, bool> shouldBeMoved = null)
        {
            var indexes = new System.Collections.ArrayList();
            for (int i = 0; i < Count; i++)
            {
                var str = this[i];
                if (StartsWith(str, start) && (shouldBeMoved == null || shouldBeMoved(str)))
                    indexes.Add(i);
            }
            var moved = new StringLines();
            int substractor = 0;
            foreach (int idx in indexes)
            {
                moved.Add(this[idx - substractor]);
                RemoveAt(idx - substractor);
                // Each removal shifts later lines up by one, so each saved index is reduced by the
                // number of lines already removed.
                substractor++;
            }
            int insertIndex = 0;
            if (Count > 0 && StartsWith(this[0], after))
            {
                insertIndex++;
                if (Count > 1 && StartsWith(this[1], "{"))
                    insertIndex++;
            }
            foreach (string line in moved)
                Insert(insertIndex++, line);
        }

        bool StartsWith(string line, string start)
        {
            return line.TrimStart(' ', '\t').StartsWith(start);
        }
    }
}
