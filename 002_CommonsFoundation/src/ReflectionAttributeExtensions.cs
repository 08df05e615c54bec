/*
 * Extension helpers over ICustomAttributeProvider that read attributes by type and build on one
 * another. GetAttribute takes the first match from GetAttributes. HasAttribute, OnAttribute and
 * GetMembersWithAttribute all go through GetAttribute with inheritance turned off.
 */
namespace Commons.Foundation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	public static class ReflectionAttributeExtensions
	{
		public static IEnumerable<object> GetAttributes(this ICustomAttributeProvider type, Type attributeType)
		{
			// This overload always ignores inherited attributes, unlike the generic one.
			return type.GetCustomAttributes(attributeType, inherit: false);
		}

		public static IEnumerable<T> GetAttributes<T>(this ICustomAttributeProvider type, bool inherit = false)
			where T : Attribute
		{
			object[] attributes = type.GetCustomAttributes(typeof(T), inherit);
			return attributes.Select(o => (T)o);
		}

		public static T GetAttribute<T>(this ICustomAttributeProvider type, bool inherit = false)
			where T : Attribute
		{
			// Returns null when nothing matches, and any matches after the first are ignored.
			return type.GetAttributes<T>(inherit).ElementAtOrDefault(0);
		}

		public static TVal GetAttributePropertyOrDefault<T, TVal>(this ICustomAttributeProvider type, Func<T, TVal> getValue, TVal defaultValue, bool inherit = false)
			where T : Attribute
		{
			List<T> attrs = type.GetAttributes<T>(inherit).ToList();
			// With no matching attribute, defaultValue is returned and getValue is never called.
			// Otherwise only the first attribute is projected.
			if (attrs.Count == 0)
			{
				return defaultValue;
			}

			return getValue(attrs[0]);
		}

		/// <summary>
		/// Has the attribute.
		/// </summary>
		/// <returns><c>true</c>, if attribute found, <c>false</c> otherwise.</returns>
		/// <param name="member">Member.</param>
		/// <param name="predicate">Optional additional filter predicate.</param>
		/// <typeparam name="T">Attribute Type.</typeparam>
		public static bool HasAttribute<T>(this ICustomAttributeProvider member, Func<T, bool> predicate = null)
			where T : Attribute
		{
			var attr = member.GetAttribute<T>();
			// A null predicate accepts any attribute that is found.
			return attr != null && (predicate == null || predicate(attr));
		}

		public static void OnAttribute<T>(this ICustomAttributeProvider member, Action<T> action)
			where T : Attribute
		{
			var attr = member.GetAttribute<T>();
			if (attr != null)
			{
				action(attr);
			}
		}

		public static IEnumerable<MemberInfo> GetMembersWithAttribute<T>(this Type type, Func<T, bool> predicate = null)
			where T : Attribute
		{
			// Type.GetMembers returns only public members, and the loop runs lazily as the caller
			// enumerates the result.
			foreach (var member in type.GetMembers())
			{
				if (member.HasAttribute(predicate))
				{
					yield return member;
				}
			}
		}
	}
}
