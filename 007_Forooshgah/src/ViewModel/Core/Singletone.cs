/*
 * Holds one instance per type argument T, created once by T's parameterless constructor.
 */
using System.Windows;

namespace Forooshgah.ViewModel.Core
{
    static class Singletone<T> where T : new()
    {
        public static readonly T Instance = new T();
    }


}
