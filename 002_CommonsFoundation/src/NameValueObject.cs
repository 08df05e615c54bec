/*
 * Combines the inherited Name with an auto-property Value of any type.
 */
namespace Commons.Foundation
{
	public class NameValueObject<T> : NamedObject, IValuedObject<T>
	{
		#region IValuedObject implementation

		public T Value
		{
			get;
			set;
		}
		#endregion
	}
}
