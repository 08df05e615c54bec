/*
 * Mutable holder for one value; the parameterless constructor leaves Value at default(T).
 */
namespace Commons.Foundation
{
	public class ValueContainer<T> : IValueContainer<T>
	{
		#region IValueContainer implementation

		public T Value
		{
			get;
			set;
		}
		#endregion

		public ValueContainer(T value)
		{
			Value = value;
		}

		public ValueContainer()
		{
		}
	}
}
