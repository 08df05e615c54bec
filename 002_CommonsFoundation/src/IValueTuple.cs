namespace Commons.Foundation
{
	/// <summary>
	/// Pair of settable values that may differ in type.
	/// </summary>
	public interface IValueTuple<T1, T2>
	{
		T1 First
		{
			get;
			set;
		}

		T2 Second
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Pair of settable values of the same type.
	/// </summary>
	public interface IValueTuple<T> : IValueTuple<T, T>
	{
	}
}
