using System.Linq;
using System.Windows;

namespace Forooshgah
{
    /// <summary>
    /// The program's state that the screens read. Kept apart from the WPF application
    /// (ForooshgahApplication, App.xaml) so that it loads where WPF is missing (tests under Mono).
    /// </summary>
    public static class App
    {
        /// <summary>The user's branch (VahedSenfi id) when branches are on; -1 is the central office, which sees all.</summary>
        public static int ShobehJari;
        /// <summary>The edition ("1".."8"), left by the licence check.</summary>
        public static string AppType;
        /// <summary>The licence (JSON with "level"), left by the licence check.</summary>
        public static string LicenseState;
        /// <summary>Id of the tab that a closing screen names (Messages.CloseCurrent closes it).</summary>
        public static int CurrentTabId;
        public static bool? RialToToman;
        /// <summary>The Mahak scales; no code of this version connects them.</summary>
        public static dynamic MahakScale;
        /// <summary>Started again as administrator to install an optional update ("OptionalUpdate").</summary>
        public static bool OptionalUpdateMustInstall;

        public static Application Current => Application.Current;
    }

    public partial class ForooshgahApplication : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            App.OptionalUpdateMustInstall = e.Args.Contains("OptionalUpdate");
            base.OnStartup(e);
            new View.SplashWindow().Show();
        }
    }
}
