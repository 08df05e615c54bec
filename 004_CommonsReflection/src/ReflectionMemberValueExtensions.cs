/*
 * Exposes Reflector's field and property getter and setter as extension methods on MemberInfo,
 * taking the target object explicitly.
 */
using System.Reflection;

namespace Commons.Reflection
{
    public static class ReflectionMemberValueExtensions
    {
        public static object GetValue(this MemberInfo member, object target)
        {
            return Reflector.GetMemberValue(target, member);
        }

        public static void SetValue(this MemberInfo member, object target, object value)
        {
            Reflector.SetMemberValue(target, member, value);
        }
    }
}
