/*
 * Adds two Type helpers: one invokes a public static method chosen by the runtime types of its
 * arguments, and the other finds extension methods whose first parameter fits a given type.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Commons.Foundation;

namespace Commons.Reflection
{
    public static class ReflectionExtensions
    {
        public static object CallStaticMethod(this Type type, string methodName, params object[] args)
        {
            // A null argument has no runtime type, so it is looked up as object in the parameter
            // list.
            var types = args
                .Select(o => o != null ? o.GetType() : typeof(object))
                .ToArray();

            var method = type.GetMethod(methodName, types);
            return method.Invoke(null, args);
        }

        public static IEnumerable<MethodInfo> GetExtensionMethods(this Type type)
        {
            return GetExtensionMethods(type, new List<Assembly> { Assembly.GetCallingAssembly() });
        }

        public static IEnumerable<MethodInfo> GetExtensionMethods(this Type type, IEnumerable<Assembly> assemblies)
        {
            // Static classes appear as abstract and sealed in metadata. A method qualifies when
            // its first parameter is the type itself, a type that IsInheritedFrom accepts, or a
            // generic type whose first type argument is the type, such as IEnumerable<Foo> for
            // Foo. The query is lazy, so GetTypes runs only on enumeration.
            return from assembly in assemblies
                   from t in assembly.GetTypes()
                   where t.IsAbstract && t.IsSealed
                   from method in t.GetMethods()
                   where method.GetAttribute<ExtensionAttribute>() != null
                      && method.IsStatic
                      && (method.GetParameters()[0].ParameterType == type || type.IsInheritedFrom(method.GetParameters()[0].ParameterType)
                      || method.GetParameters()[0].ParameterType.IsGenericType && method.GetParameters()[0].ParameterType.GenericTypeArguments[0] == type)
                   select method;
        }
    }                
}
