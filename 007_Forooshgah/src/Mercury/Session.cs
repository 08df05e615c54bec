/*
 * Wraps an NHibernate session and keeps settings as SettingValue rows, one for each property that
 * carries an EntityPropertyInfo name. Rows are keyed by the class's EntityInfo name (or its type
 * name), the property name, and a user id that is null for shared values. Loading applies shared
 * rows first and the user's rows last; saving writes rows for exactly one user id.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NHibernate;
using Newtonsoft.Json;

namespace Mercury.Framework
{
    /// <summary>The session a SessionHandler gives: NHibernate's session plus the settings store.</summary>
    public class Session
    {
        public Session(ISession session) => NHSession = session;

        public ISession NHSession { get; }

        public void Flush() => NHSession.Flush();

        public void Delete(object entity) => NHSession.Delete(entity);

        /// <summary>Runs a SQL statement that returns no rows; gives the number of rows it touched.</summary>
        public int Execute(string sql) => NHSession.CreateSQLQuery(sql).ExecuteUpdate();

        /// <summary>The settings shared by all users.</summary>
        public T GetSettings<T>() where T : Parameters, new() => Load<T>(null);

        /// <summary>The user's settings (the logged-in user when none is given), over the shared ones.</summary>
        public T GetUserSettings<T>(EntityObject user = null) where T : Parameters, new() => Load<T>(UserId(user));

        public void SaveSettings(Parameters settings) => Store(settings, null);

        public void SaveUserSettings(Parameters settings, EntityObject user = null) => Store(settings, UserId(user));

        /// <summary>
        /// With no user given and nobody logged in, the id is null, so the user calls read and
        /// write the shared settings.
        /// </summary>
        static int? UserId(EntityObject user) => (user ?? Forooshgah.ForooshgahContext.User)?.ID;

        static string EntityName(Type t) => t.GetCustomAttribute<EntityInfoAttribute>()?.Name ?? t.Name;

        static (PropertyInfo Property, string Name)[] Properties(Type t) =>
            t.GetProperties().Select(p => (p, p.GetCustomAttribute<EntityPropertyInfoAttribute>()?.Name))
                .Where(x => x.Item2 != null && x.p.CanWrite).ToArray();

        IQueryable<SettingValue> Rows(Type t, int? user)
        {
            var name = EntityName(t);
            return user == null
                ? NHSession.Query<SettingValue>().Where(r => r.EntityName == name && r.UserID == null)
                : NHSession.Query<SettingValue>().Where(r => r.EntityName == name && (r.UserID == null || r.UserID == user));
        }

        T Load<T>(int? user) where T : Parameters, new()
        {
            var settings = new T();
            // After ToList, sorting by UserID.HasValue puts shared rows (false) before the user's
            // rows (true), so the user's value is applied last and wins. For example, shared "10"
            // with user "20" loads 20. Properties with no row keep the value set by T's
            // constructor.
            var rows = Rows(typeof(T), user).ToList().OrderBy(r => r.UserID.HasValue).ToList();
            foreach (var (p, name) in Properties(typeof(T)))
                foreach (var row in rows.Where(r => r.PropertyName == name))
                    p.SetValue(settings, FromText(row.Value, p.PropertyType));
            return settings;
        }

        void Store(Parameters settings, int? user)
        {
            var type = settings.GetType();
            // For a user, Rows also returns the shared rows. Filtering to an exact UserID match
            // stops a user save from overwriting the shared values.
            var rows = Rows(type, user).ToList().Where(r => r.UserID == user).ToList();
            foreach (var (p, name) in Properties(type))
            {
                var row = rows.FirstOrDefault(r => r.PropertyName == name)
                          ?? new SettingValue { EntityName = EntityName(type), PropertyName = name, UserID = user };
                row.Value = ToText(p.GetValue(settings));
                // Rows are only scheduled here; nothing reaches the database until the session is
                // flushed.
                NHSession.SaveOrUpdate(row);
            }
        }

        static string ToText(object value) =>
            value == null ? null
            : value is string || value is Enum || value is IConvertible ? Convert.ToString(value, CultureInfo.InvariantCulture)
            : JsonConvert.SerializeObject(value);

        static object FromText(string text, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            // A null text gives the default of a non-nullable value type, for example 0 for int,
            // and null for nullable and reference types.
            if (text == null) return type.IsValueType && t == type ? Activator.CreateInstance(type) : null;
            if (t == typeof(string)) return text;
            if (t.IsEnum) return Enum.Parse(t, text);
            if (typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            return JsonConvert.DeserializeObject(text, type);
        }
    }

    public static class SessionSettingsExtensions
    {
        /// <summary>
        /// The inner call resolves to the instance method with its optional user, because C#
        /// prefers an applicable instance method to an extension method. It therefore does not
        /// recurse.
        /// </summary>
        public static T GetUserSettings<T>(this Session session) where T : Parameters, new() => session.GetUserSettings<T>();
    }

    /// <summary>One stored setting: a property of a settings class, for one user or (UserID null) for all.</summary>
    public class SettingValue : EntityObject
    {
        public virtual string EntityName { get; set; }
        public virtual string PropertyName { get; set; }
        public virtual int? UserID { get; set; }
        public virtual string Value { get; set; }
    }
}
