/*
 * Computes a value lazily: a read calls Function while the cached value is null and reuses the
 * stored result afterwards.
 */
namespace Commons.Foundation
{
	using System;

	public class Memo<T>
	{
		private T cachedValue;
		public Func<T> Function;

		public T Value
		{
			get
			{
				if (cachedValue == null)
				{
					cachedValue = Function();
				}
				return cachedValue;
			}
		}

		public Memo(Func<T> function)
		{
			Function = function;
		}
	}
}
