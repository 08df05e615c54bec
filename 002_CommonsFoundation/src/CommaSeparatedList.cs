/*
 * A list of strings that converts to and from a single comma-joined string. The constructor,
 * AddItems and the conversion from string all split on commas and trim each piece through
 * FillList. The conversion back to string joins the items with commas and returns null instead of
 * an empty string.
 */
using System;
using System.Collections.Generic;

namespace Commons.Foundation
{
    public class CommaSeparatedList : List<string>
    {
        public CommaSeparatedList(string str)
        {
            FillList(this, str);
        }

        public CommaSeparatedList()
        {
        }

        public void AddItems(string str)
        {
            FillList(this, str);
        }

        public static implicit operator string(CommaSeparatedList list)
        {
            string str = string.Join(",", list.ToArray());
            // A list with no items, or with only one empty item, joins to "" and so converts to
            // null.
            return str != "" ? str : null;
        }

        public static implicit operator CommaSeparatedList(string str)
        {
            var list = new CommaSeparatedList();
            FillList(list, str);
            return list;
        }

        static void FillList(CommaSeparatedList list, string str)
        {
            if (str != null)
            {
                // Split keeps empty pieces, so "a,,b" gives three items including an empty one,
                // and "" gives one empty item; a null string adds nothing.
                foreach (string part in str.Split(new char[] { ',' }))
                {
                    list.Add(part.Trim());
                }
            }
        }
    }
}
