namespace Commons.Foundation
{
	using System.Diagnostics;
	using System;
	using System.Linq.Expressions;
	using System.Linq;

	/// <summary>
	/// Decisions based on the live call stack; inlined frames may not appear.
	/// </summary>
	public static class ReflectionCallerExtensions
	{
		/// <summary>
		/// Is called from a given method.
		/// </summary>
		/// <returns><c>true</c>, if called from method, <c>false</c> otherwise.</returns>
		/// <param name="action">Lambda expression with the expected method to be called in the stack.</param>
		/// <typeparam name="T">The containing type passed via lambda <paramref name="action"/>.</typeparam>
		public static bool IsCalledFromMethod<T>(Expression<Action<T>> action)
		{
			var frames = new StackTrace().GetFrames();
			// Compares simple names only, so overloads or same-named types in other namespaces
			// also match.
			if (frames.Any(frame => frame.GetMethod().Name == ExpressionExtensions.GetMethodCallExpression<T>(action).Method.Name && frame.GetMethod().DeclaringType.Name == typeof(T).Name))
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// True when any frame's method carries a T attribute that passes the predicate; no
		/// predicate means any T attribute counts.
		/// </summary>
		public static bool IsCalledFromMethodWithAttribute<T>(Func<T, bool> predicate = null)
		{
			var frames = new StackTrace().GetFrames();
			return frames.Any(frame => frame.GetMethod().GetCustomAttributes(typeof(T), false).Any(obj => predicate == null || predicate((T)obj)));
		}
	}
}
