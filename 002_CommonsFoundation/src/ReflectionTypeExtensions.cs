/*
 * Helpers for checking inheritance, enumerability and Nullable<> wrapping of a type.
 */
namespace Commons.Foundation
{
	using System;
	using System.Collections;

	public static class ReflectionTypeExtensions
	{
		public static bool IsInheritedFrom(this Type type, Type baseType)
		{
			// A type does not count as inherited from itself, so IsInheritedFrom(typeof(object),
			// typeof(object)) is false.
			return type != baseType && baseType.IsAssignableFrom(type);
		}

		public static bool IsCollection(this Type type)
		{
			// String also counts as a collection because it implements IEnumerable.
			return typeof(IEnumerable).IsAssignableFrom(type);
		}

		public static bool IsNullableType(this Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		public static bool IsNullableEnum(this Type type)
		{
			return type.IsNullableType() && type.GetGenericArguments()[0].IsEnum;
		}

		public static Type GetGenericTypeParameter(this Type type)
		{
			// Throws IndexOutOfRangeException for a non-generic type, whose argument array is
			// empty.
			return type.GetGenericArguments()[0];
		}
	}
}
