using System;

namespace Commons.Foundation
{
    /// <summary>Argument and state checks that throw with a formatted message.</summary>
    public static class Assertion
    {
        public static void Fail(string format, params object[] parameters)
        {
            throw new InvalidOperationException(string.Format(format, parameters));
        }

        public static void IsNotNull(object value, string format, params object[] parameters)
        {
            if (value == null)
                Fail(format, parameters);
        }
    }
}
