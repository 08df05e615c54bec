using System;
using System.Configuration;
using NHibernate;

namespace Mercury.Framework
{
    /// <summary>
    /// An NHibernate session per using block. Without newSession it joins the ambient session
    /// (the one of the enclosing handler, else the program's long-lived default session), which is
    /// the session ForooshgahContext queries.
    /// </summary>
    public sealed class SessionHandler : IDisposable
    {
        [ThreadStatic] static SessionHandler _current;
        static ISession _default;
        static ISessionFactory _factory;
        static readonly object Lock = new object();

        readonly SessionHandler _outer;
        readonly bool _ownsSession, _flushOnDispose, _clearOnDispose;
        ITransaction _transaction;

        /// <summary>Connection and provider; read from the config (or set) before the first session.</summary>
        public static string ConnectionString { get; set; }
        public static string ProviderName { get; set; }

        public Session Session { get; }

        public SessionHandler(bool readOnly = false, bool newSession = false, bool useTransaction = false, bool flushOnDispose = false, bool clearOnDispose = false)
        {
            ISession session;
            if (newSession)
            {
                session = OpenSession();
                _ownsSession = true;
            }
            else session = CurrentSession;
            if (readOnly && _ownsSession)
            {
                session.FlushMode = FlushMode.Manual;
                session.DefaultReadOnly = true;
            }
            if (useTransaction && (session.GetCurrentTransaction() == null || !session.GetCurrentTransaction().IsActive))
                _transaction = session.BeginTransaction();
            _flushOnDispose = flushOnDispose && !readOnly;
            _clearOnDispose = clearOnDispose;
            Session = new Session(session);
            _outer = _current;
            _current = this;
        }

        /// <summary>The session of the innermost handler, else the default session.</summary>
        public static ISession CurrentSession
        {
            get
            {
                if (_current != null) return _current.Session.NHSession;
                if (_default == null || !_default.IsOpen) _default = OpenSession();
                return _default;
            }
        }

        public static ISessionFactory Factory
        {
            get
            {
                lock (Lock)
                    return _factory ?? (_factory = Mapping.BuildSessionFactory(ReadConnection()));
            }
        }

        internal static ISession OpenSession() => Factory.OpenSession();

        static (string ConnectionString, string Provider) ReadConnection()
        {
            if (ConnectionString == null)
            {
                var cs = ConfigurationManager.ConnectionStrings["Forooshgah.Properties.Settings.Forooshgah"];
                ConnectionString = cs?.ConnectionString ?? Forooshgah.Properties.Settings.Default.Forooshgah;
                ProviderName = ProviderName ?? cs?.ProviderName;
            }
            return (ConnectionString, ProviderName ?? "System.Data.SqlClient");
        }

        /// <summary>Commits the handler's transaction (if it began one).</summary>
        public void Commit()
        {
            Session.NHSession.Flush();
            _transaction?.Commit();
            _transaction = null;
        }

        /// <summary>Rolls back the handler's transaction and forgets the session's loaded state.</summary>
        public void Rollback()
        {
            if (_transaction != null && _transaction.IsActive) _transaction.Rollback();
            _transaction = null;
            Session.NHSession.Clear();
        }

        public void Dispose()
        {
            _current = _outer;
            var s = Session.NHSession;
            if (!s.IsOpen) return;
            if (_flushOnDispose) s.Flush();
            if (_transaction != null) { if (_flushOnDispose) _transaction.Commit(); else _transaction.Dispose(); }
            if (_clearOnDispose) s.Clear();
            if (_ownsSession) s.Dispose();
        }

        /// <summary>Forgets the default session (its loaded entities), so the next access reads fresh data.</summary>
        public static void ResetDefaultSession()
        {
            _default?.Dispose();
            _default = null;
        }
    }
}
