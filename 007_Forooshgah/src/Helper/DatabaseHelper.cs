using System;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using Mercury.Framework;

namespace Forooshgah.Helper
{
    public static class DatabaseHelper
    {
        /// <summary>The program's database, as the data layer reads it (reports connect with it).</summary>
        public static string ConnectionString =>
            SessionHandler.ConnectionString
            ?? ConfigurationManager.ConnectionStrings["Forooshgah.Properties.Settings.Forooshgah"]?.ConnectionString
            ?? Properties.Settings.Default.Forooshgah;

        /// <summary>
        /// True when the database server runs on this machine (so a backup can be taken here),
        /// false when the program is a client of another machine's server.
        /// </summary>
        public static bool IsServerConnection()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            var server = new[] { "Data Source", "Server", "Host" }.Where(builder.ContainsKey).Select(k => builder[k].ToString()).FirstOrDefault() ?? "";
            var host = server.Split('\\', ',')[0].Trim();
            return new[] { "", ".", "(local)", "localhost", "127.0.0.1", Environment.MachineName }
                .Any(h => string.Equals(h, host, StringComparison.OrdinalIgnoreCase));
        }
    }
}
