/*
 * Holds static delegates that callers assign to supply connections, optionally per session key,
 * and to close them; CurrentConnection invokes ConnectionProvider on every read and returns null
 * while it is unset.
 */
using System;
using System.Data;

namespace Commons.Database
{
    public class ConnectionHandler
    {
        public static Func<IDbConnection> ConnectionProvider;
        public static Func<object, IDbConnection> ConnectionProviderForSessionKey;

        public static IDbConnection CurrentConnection
        {
            get
            {
                if (ConnectionProvider != null)
                    return ConnectionProvider();
                return null;
            }
        }

        public static Action<object, IDbConnection> CloseConnectionForSessionKey;
    }
}
