namespace Commons.Foundation
{
	using System.Collections;

	/// <summary>
	/// Sorted list whose values are read back as strings, so entries are kept in key order.
	/// </summary>
	public class KeyValuesDictionary : SortedList
	{
		public string this[object key]
		{
			// A missing key yields null instead of throwing; a stored non-string value makes the
			// cast throw.
			get{ return Contains(key) ? (string)base[key] : null; }
			set{ base[key] = value; }
		}

		/// <summary>
		/// Get values from a comma separated string.
		/// </summary>
		/// <returns>The values.</returns>
		/// <param name="key">Key.</param>
		public string[] GetValues(string key)
		{
			// A missing key or a null value gives an empty array, never null.
			if (!base.Contains(key) || this[key] == null)
			{
				return new string[0];
			}
			var value = this[key];
			// Both comma and semicolon separate values, so "a,b;c" gives three parts; pieces are
			// not trimmed.
			return value.Split(',',';');
		}
	}

}
