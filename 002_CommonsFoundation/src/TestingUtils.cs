/*
 * Assertion helpers behind the IAssert interface. NUnitAssert forwards Fail and AreEqual to
 * NUnit's Assert class through reflection. DefaultAssert compares with object.Equals and reports
 * through Assertion.Fail. GetAssertion picks NUnitAssert when nunit.framework.dll is in the
 * current directory and DefaultAssert otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Commons.Foundation
{
    public class PriorityAttribute : Attribute
    {
        public int Value;

        public PriorityAttribute(int value)
        {
            Value = value;
        }
    }
    public class DefaultAssert : IAssert
    {
        #region IAssert Members

        void IAssert.AreEqual(object expected, object actual, string message, params object[] parameters)
        {
            // The message is formatted with its parameters before the comparison, even when the
            // values turn out equal.
            AreEqual(expected, actual, string.Format(message, parameters));
        }

        public static void AreEqual(object expected, object actual, string message)
        {
            // object.Equals treats two nulls as equal and compares boxed values by value, so boxed
            // 1 equals boxed 1.
            if (!object.Equals(expected, actual))
                Assertion.Fail("{0}\r\nExpected: {1}\r\nActual: {2}", message, expected, actual);
        }

        void IAssert.Fail(string format, params object[] parameters)
        {
            Assertion.Fail(format, parameters);
        }
        #endregion
    }

    public class NUnitAssert : IAssert
    {
        /// <summary>
        /// Set once by the static constructor and shared by every instance.
        /// </summary>
        static Type AssertType;

        public static IAssert GetAssertion()
        {
            if (File.Exists("nunit.framework.dll")) return new NUnitAssert();
            else return new DefaultAssert();
        }

        static NUnitAssert()
        {
            // Loads NUnit by assembly name, so it does not depend on the file check in
            // GetAssertion.
            Assembly assembly = Assembly.Load("nunit.framework");
            AssertType = assembly.GetType("NUnit.Framework.Assert");
        }

        #region IAssert Members

        public void Fail(string format = null, params object[] parameters)
        {
            // A null format becomes "", so its runtime type is string when the overload is looked
            // up.
            CallMethod(() => CallStaticMethod(AssertType, "Fail", (format ?? ""), parameters));
        }

        public void AreEqual(object expected, object actual, string message = null, params object[] parameters)
        {
            CallMethod(() => CallStaticMethod(AssertType, "AreEqual", expected, actual, (message ?? ""), parameters));
        }

        private static object CallStaticMethod(Type type, string methodName, params object[] args)
        {
            // The overload is chosen from the runtime argument types, with null counted as object.
            // AreEqual(1, 1, "", parameters) looks for (Int32, Int32, String, Object[]). If no
            // overload matches exactly, GetMethod returns null and the Invoke line throws.
            Type[] argTypes = args.Select(o => o != null ? o.GetType() : typeof(object)).ToArray();
            var method = type.GetMethod(methodName, argTypes);
            return method.Invoke(null, args);
        }

        #endregion

        public void CallMethod(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever the called method throws, so unwrapping lets callers
                // see NUnit's own exception.
                throw e.InnerException;
            }
        }
    }

}
