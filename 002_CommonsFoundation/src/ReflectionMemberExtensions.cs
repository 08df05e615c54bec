/*
 * Decides whether the value of a field or property can be read without arguments.
 */
namespace Commons.Foundation
{
	using System.Linq;
	using System.Reflection;
	using System;

	public static class ReflectionMemberExtensions
	{
		public static bool IsReadable(this MemberInfo member)
		{
			if (member is FieldInfo)
			{
				return true;
			}
			else if (member is PropertyInfo)
			{
				return IsReadable((PropertyInfo)member);
			}
			// Any member that is neither a field nor a property, such as a method, throws here.
			throw new ArgumentException();
		}

		public static bool IsReadable(this PropertyInfo prop)
		{
			// Requires a public getter with no parameters, so indexers count as unreadable.
			return prop.GetGetMethod() != null
				&& prop.GetGetMethod().GetParameters().Count() == 0;
		}
	}
}
