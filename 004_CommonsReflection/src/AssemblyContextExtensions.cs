/*
 * Reports whether an assembly defines a known marker type, looked up by exact full name with
 * Assembly.GetType; either of two markers makes the first method return true, while the second
 * method checks only one of them.
 */
using System.Reflection;

namespace Commons.Reflection
{
    public static class AssemblyContextExtensions
    {
        public static bool IsObfuscated(this Assembly assembly)
        {
            var type = assembly.GetType("Xenocode.Client.Attributes.AssemblyAttributes.ProcessedByXenocode");
            if (type != null)
                return true;
            return IsObfuscatedByAgileDotNet(assembly);
        }

        public static bool IsObfuscatedByAgileDotNet(this Assembly assembly)
        {
            var type = assembly.GetType("SecureTeam.Attributes.ObfuscatedByAgileDotNetAttribute");
            return type != null;
        }
    }
}
