/*
 * Creates instances through Activator using the public parameterless constructor; the generic form
 * casts the result to T.
 */
namespace Commons.Foundation
{
	using System;

	public static class TypeCreateInstanceExtensions
	{
		public static object CreateInstance(this Type type)
		{
			return Activator.CreateInstance(type);
		}

		public static T CreateInstance<T>(this Type type)
		{
			return (T)Activator.CreateInstance(type);
		}
	}
}
