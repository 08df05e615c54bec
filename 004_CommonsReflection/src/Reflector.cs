/*
 * Reads and writes public fields and properties by name or by MemberInfo, converting incoming
 * values to the member's type. A write by name looks the member up and throws if it is missing,
 * then applies the optional custom converter, then Convert, and finally SetMemberValue.
 * SetMemberValue turns framework ArgumentExceptions into ApplicationExceptions. The bulk methods
 * drive these single-member calls from or into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Commons.Foundation;
using System.Globalization;

namespace Commons.Reflection
{
    public class Reflector
    {
        public static object GetMemberValue(object target, string memberName)
        {
            return GetMemberValue(target, memberName, false);
        }

        /// <summary>
        /// Returns null both for a missing member when throwNotExists is false and for a member
        /// whose value is null.
        /// </summary>
        public static object GetMemberValue(object target, string memberName, bool throwNotExists)
        {
            var type = target.GetType();
            var mi = GetMember(type, memberName, throwNotExists);
            if (mi != null)
                return GetMemberValue(target, mi);
            return null;
        }

        public static object GetMemberValue(object target, MemberInfo member)
        {
            if (member is FieldInfo)
                return ((FieldInfo)member).GetValue(target);
            // Any member that is not a FieldInfo is cast to PropertyInfo, so passing a method
            // throws InvalidCastException.
            return ((PropertyInfo)member).GetGetMethod().Invoke(target, null);
        }

        public static void SetMemberValue(object target, string memberName, object val, bool convert = true, Func<object, Type, object> customConvert = null)
        {
            var type = target.GetType();
            var mi = GetMember(type, memberName, true);

            // The custom converter runs first and Convert then runs on its result, so a converter
            // returning the string "5" for an int member still yields 5.
            if (customConvert != null)
                val = customConvert(val, GetMemberType(mi));
            if (convert)
                val = Convert(val, GetMemberType(mi));
            SetMemberValue(target, mi, val);
        }

        public static void SetMemberValue(object target, MemberInfo member, object val)
        {
            try
            {
                if (member is FieldInfo)
                {
                    var fi = (FieldInfo)member;
                    fi.SetValue(target, val);
                }
                else
                {
                    var pi = (PropertyInfo)member;
                    pi.SetValue(target, val, null);
                }
            }
            catch (ArgumentException ex)
            {
                // Chooses the message by searching the framework exception text; the new
                // exceptions do not carry the ArgumentException as inner exception.
                if (ex.Message.IndexOf("converted") != -1)
                    throw GetException("Could not cast value for Member '{2}' from '{0}' to '{1}'.", val.GetType().Name, GetMemberType(member).Name, member.Name);
                if (ex.Message.IndexOf("set method") != -1)
                    throw GetException("Property '{0}' is read-only", member.Name);
                throw GetException("Exception occurred while setting Member '{0}' of Type '{1}", member.Name, target.GetType().Name);
            }
        }

        public static MemberInfo GetMember(Type type, string memberName)
        {
            return GetMember(type, memberName, true);
        }

        public static MemberInfo GetMember(Type type, Func<MemberInfo, bool> predicate)
        {
            return GetMembers(type, predicate).FirstOrDefault();
        }

        public static MemberInfo GetMember(Type type, string memberName, bool throwNotExists)
        {
            // Type.GetMember matches public members case-sensitively and can also return methods,
            // events or nested types; the first result is taken whatever its kind.
            var results = type.GetMember(memberName);
            if (results.Length > 0)
                return results[0];
            if (throwNotExists)
                throw GetMemberNotFoundException(type.Name, memberName);
            return null;
        }

        public static Type GetMemberType(MemberInfo member)
        {
            if (member is FieldInfo)
                return ((FieldInfo)member).FieldType;
            if (member is PropertyInfo)
                return ((PropertyInfo)member).PropertyType;
            // Anything that is neither a field nor a property is cast to MethodInfo, which throws
            // for events or nested types.
            return ((MethodInfo)member).ReturnType;
        }

        public static IEnumerable<string> GetMembersName(Type type, Func<MemberInfo, bool> filter = null)
        {
            return GetMembers(type, filter).Select(member => member.Name);
        }

        public static IEnumerable<MemberInfo> GetMembers(Type type, Func<MemberInfo, bool> filter = null)
        {
            var results = new List<MemberInfo>();

            // A null filter accepts every member; public properties are listed before public
            // fields.
            var finalFilter = new Func<MemberInfo, bool>(prop => filter == null || filter(prop));

            foreach (var prop in type.GetProperties().Where(finalFilter))
                results.Add(prop);

            foreach (var field in type.GetFields().Where(finalFilter))
                results.Add(field);

            return results;
        }

        public static object Convert(object value, Type type)
        {
            if (value != null)
            {
                // A Nullable<T> target converts to T; a null value returns null before any of
                // this.
                if (type.IsNullableType())
                    type = type.GetGenericTypeParameter();
                // Enum.Parse accepts names and numeric strings alike, so "Red" and "2" both work.
                if (type.IsEnum)
                    return Enum.Parse(type, value.ToString());

                // With the invariant culture, "1.5" becomes 1.5 whatever the current culture;
                // values that are not IConvertible are returned unchanged.
                if (value is IConvertible)
                    return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                return value;
            }
            return null;
        }

        public static bool IsFieldOrProperty(MemberInfo member)
        {
            return member is FieldInfo || member is PropertyInfo;
        }

        public static bool IsPrimitive(Type type)
        {
            // Strings count as primitive here, while decimal and DateTime do not, because
            // Type.IsPrimitive is false for them.
            return type.IsPrimitive || type == typeof(string);
        }

        public static void SetMemberValues(object obj, System.Collections.IDictionary properties)
        {
            SetMemberValues(obj, properties, false);
        }

        public static void SetMemberValues(object obj, System.Collections.IDictionary properties, bool strict)
        {
            // Keys are cast to string. With strict false, keys naming no member are skipped; with
            // strict true, such a key makes SetMemberValue throw. Values always pass through
            // Convert.
            foreach (var key in properties.Keys)
            {
                bool found = true;
                if (strict == false)
                {
                    var member = GetMember(obj.GetType(), (string)key, false);
                    found = member != null;
                }
                if (found)
                    SetMemberValue(obj, (string)key, properties[key], true, null);
            }
        }

        public static Dictionary<string, object> GetMemberValues(object obj, Func<MemberInfo, bool> filter = null)
        {
            var result = new Dictionary<string, object>();

            // Members must pass IsReadable before the caller's filter runs; each value is then
            // fetched again by name with throwNotExists set.
            var finalFilter = new Func<MemberInfo, bool>(prop => prop.IsReadable() && (filter == null || filter(prop)));
            var memberNames = GetMembersName(obj.GetType(), finalFilter);

            foreach (var memberName in memberNames)
                result.Add(memberName, GetMemberValue(obj, memberName, true));

            return result;
        }
        
        #region Exceptions

        internal static ApplicationException GetMemberNotFoundException(string typeName, string memberName)
        {
            return new ApplicationException(string.Format("Member '{0}' was not found in Type '{1}'", memberName, typeName));
        }

        internal static ApplicationException GetException(string format, params string[] parameters)
        {
            return new ApplicationException(string.Format(format, parameters));
        }

        #endregion

    }

}
