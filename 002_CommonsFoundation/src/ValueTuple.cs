/*
 * Mutable pair of values of the same type; the parameterless constructor leaves both at
 * default(T).
 */
namespace Commons.Foundation
{

	public class ValueTuple<T> : IValueTuple<T>, IValueTuple<T, T>
	{
		#region IValueTuple implementation

		public T First
		{
			get;
			set;
		}

		public T Second
		{
			get;
			set;
		}
		#endregion

		public ValueTuple()
		{
		}

		public ValueTuple(T first, T second)
		{
			First = first;
			Second = second;
		}
	}
}
