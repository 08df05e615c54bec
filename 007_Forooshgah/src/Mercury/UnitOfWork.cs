using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Linq;

namespace Mercury.Framework
{
    /// <summary>Runs an action in one transaction of the ambient session: all of it is stored, or none.</summary>
    public static class UnitOfWork
    {
        public static void Run(Action action)
        {
            using (var sh = new SessionHandler(useTransaction: true))
            {
                try
                {
                    action();
                    sh.Commit();
                }
                catch
                {
                    sh.Rollback();
                    throw;
                }
            }
        }
    }

    /// <summary>A query over a session of its own, closed when the query is disposed.</summary>
    public sealed class DisposableQueryable<T> : IQueryable<T>, IDisposable
    {
        readonly ISession _session = SessionHandler.OpenSession();
        readonly IQueryable<T> _query;

        public DisposableQueryable() => _query = _session.Query<T>();

        public IEnumerator<T> GetEnumerator() => _query.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public Type ElementType => _query.ElementType;
        public Expression Expression => _query.Expression;
        public IQueryProvider Provider => _query.Provider;
        public void Dispose() => _session.Dispose();
    }
}
