/*
 * Generic contract for a holder of one value that can be read and written.
 */
namespace Commons.Foundation
{
	public interface IValueContainer<T>
	{
		T Value
		{
			get;
			set;
		}
	}
}
