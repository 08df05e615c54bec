/*
 * Reads the "loggers" configuration section into logger entries. LogSection exposes its default
 * collection, whose elements are created as LogElement and keyed by their Name.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Forooshgah.Log.Logger
{
    /// <summary>
    /// The loggers listed in the config section "loggers":
    /// &lt;loggers&gt;&lt;add name="..." type="Namespace.Type, Assembly" /&gt;&lt;/loggers&gt;
    /// </summary>
    public static class ConfigurationManger
    {
        /// <summary>
        /// Because of the as cast, this returns null, not an empty sequence, when the section is
        /// missing or is of another type.
        /// </summary>
        public static IEnumerable<LogElement> GetLoggers() =>
            (ConfigurationManager.GetSection("loggers") as LogSection)?.Loggers.Cast<LogElement>();
    }

    public class LogSection : ConfigurationSection
    {
        /// <summary>
        /// The empty property name together with IsDefaultCollection lets the add elements sit
        /// directly inside loggers, with no wrapping element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public LogElementCollection Loggers => (LogElementCollection)base[""];
    }

    [ConfigurationCollection(typeof(LogElement))]
    public class LogElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new LogElement();

        protected override object GetElementKey(ConfigurationElement element) => ((LogElement)element).Name;
    }
}
