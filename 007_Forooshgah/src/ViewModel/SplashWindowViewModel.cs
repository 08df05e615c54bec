using System;
using System.Reflection;
using Mercury.Framework;

namespace Forooshgah.ViewModel
{
    /// <summary>The splash: shown while the data layer starts (the schema is made on an empty database); Closed starts the rest.</summary>
    class SplashWindowViewModel : ViewModel
    {
        public event Action Closed;

        public string AppVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public void Load()
        {
            var factory = SessionHandler.Factory;
        }

        public void Close() => Closed?.Invoke();
    }
}
