/*
 * Joins the loader errors of a ReflectionTypeLoadException into one string, each message followed
 * by CRLF. With no loader exceptions it returns an empty string.
 */
using System;

namespace Commons.Foundation
{
    public static class ExceptionUtil
    {
        public static string GetReflectionTypeLoadExceptionMessage(System.Reflection.ReflectionTypeLoadException typeLoadException)
        {
            string message = "";
            foreach (Exception exception in typeLoadException.LoaderExceptions)
                message += exception.Message + "\r\n";
            return message;
        }
    }
}
