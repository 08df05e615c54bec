using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace Forooshgah.Converter
{
    /// <summary>Shows a part of the program only to the licence levels that include it.</summary>
    public static class LockVisibleConverter
    {
        /// <summary>
        /// Whether the licence level (1 Simple, 2 Medium, 3 Advance, from App.LicenseState) is one
        /// of levels ("2|3"): as a bool, or as a Visibility when returnType is 1.
        /// </summary>
        public static object CurrentLockVisibility(string levels, int returnType = 0)
        {
            var visible = levels.Split('|').Contains(CurrentLevel());
            return returnType == 1 ? ToVisibility(visible) : visible;
        }

        // Apart, so that the bool form also runs where WPF is missing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ToVisibility(bool visible) => visible ? Visibility.Visible : Visibility.Collapsed;

        static string CurrentLevel()
        {
            if (string.IsNullOrEmpty(App.LicenseState))
                return null;
            switch (JObject.Parse(App.LicenseState)["level"]?.ToString().Trim())
            {
                case "Simple": return "1";
                case "Medium": return "2";
                case "Advance": return "3";
                default: return null;
            }
        }
    }
}
