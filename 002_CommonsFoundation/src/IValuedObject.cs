/*
 * Generic contract for one settable value; NameValueObject implements it alongside a name.
 */
namespace Commons.Foundation
{
	public interface IValuedObject<T>
	{
		T Value
		{
			get;
			set;
		}
	}
}
