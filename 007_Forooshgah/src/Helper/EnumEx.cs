using System;

namespace Forooshgah.Helper
{
    public static class EnumEx
    {
        public static T[] GetValues<T>() where T : struct, Enum => (T[])Enum.GetValues(typeof(T));
    }
}
