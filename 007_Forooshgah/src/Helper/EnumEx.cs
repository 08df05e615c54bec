using System;
using System.ComponentModel;
using System.Reflection;

namespace Forooshgah.Helper
{
    public static class EnumEx
    {
        public static T[] GetValues<T>() where T : struct, Enum => (T[])Enum.GetValues(typeof(T));

        /// <summary>The Description of the enum member of that name, else the name.</summary>
        public static string GetLocalizedString(this string name, Type enumType) =>
            enumType.GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
    }
}
