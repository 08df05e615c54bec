using System;

namespace Forooshgah
{
    public static class ExceptionHelper
    {
        /// <summary>The exception thrown for a value a switch does not handle.</summary>
        public static Exception UnexpectedValue(object value) =>
            new InvalidOperationException($"Unexpected value '{value}' of {value?.GetType().Name ?? "null"}.");
    }
}
