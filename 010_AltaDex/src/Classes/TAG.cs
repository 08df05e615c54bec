/*
 * Wraps a byte array as a serializable tag whose equality and hash both come from
 * TagUtility.Encode, so the two stay consistent.
 */
using System;
using AltaDex.Interfaces;
using AltaDex.Utility;

namespace AltaDex.Classes
{
	public  class TAG : Serializable
	{
		public static int DefaultSize = 2;
		public byte[] Data { get; private set; }
		public int DataLen { get { return Data.Length; } }
		public TAG(byte[] T)
		{
			Data = T;
		}

		public byte[] Serialize()
		{
			return Data;
		}
		public static bool operator ==(TAG tag1, TAG tag2)
		{
			if (object.ReferenceEquals(tag1, tag2))
			{
				return true;
			}
			// Casting to object uses reference comparison, which avoids a recursive call into this
			// operator.
			if (((object)tag1 == null) || ((object)tag2 == null))
			{
				return false;
			}
			// Distinct TAG objects count as equal when their encodings are equal, not only when
			// they are the same instance.
			return TagUtility.Encode(tag1).Equals(TagUtility.Encode(tag2));
		}


		public static bool operator !=(TAG tag1, TAG tag2)
		{
			return !(tag1 == tag2);
		}
		public override bool Equals(object obj)
		{
			if (obj is TAG)
			{
				return this == (TAG)obj;
			}
			return false;
		}
		public override int GetHashCode()
		{
			return TagUtility.Encode(this).GetHashCode();
		}
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
