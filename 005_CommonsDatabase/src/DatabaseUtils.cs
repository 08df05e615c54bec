/*
 * Builds SQL Server connection strings from server, database and credential settings, and runs
 * commands, readers, scripts and transactions, each on a new SqlConnection that RunInConnection
 * opens and disposes per call. The Get...Script methods only compose T-SQL text for creating,
 * dropping, restoring, backing up and snapshotting databases. Their counterparts execute that text
 * through ExecuteNonQuery, ExecuteScalar or RunScript, and all of these end in RunCommand.
 * GetConnection rebuilds the connection string on every call, so changes to Server, Database or
 * the credentials affect only later calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using Commons.Foundation;

namespace Commons.Database
{
    /// <summary>
    /// Utils for database (MS)
    /// </summary>
    public class DatabaseUtils
    {
        /// <summary>
        /// Server name. "." is the local default instance; GetConnectionString replaces it with
        /// DefaultLocalDbInstance when it builds a LocalDB or .mdf connection, and that change
        /// stays on this instance.
        /// </summary>
        private string server;
        private string database;
        /// <summary>
        /// Extra key=value pairs appended verbatim after the credential part of the connection
        /// string; an empty value leaves a trailing semicolon.
        /// </summary>
        private string connectionStringParamters;
        private string user;
        private string password;
        public int CommandTimeout;

        /// <summary>
        /// Static and shared by all instances; used only when the server is "." and the connection
        /// targets LocalDB or an .mdf file.
        /// </summary>
        public static string DefaultLocalDbInstance = @"(localdb)\v11.0";

        public string Server
        {
            get { return server; }
            set { server = value; }
        }

        public string Database
        {
            get { return database; }
            set { database = value; }
        }

        public string ConnectionStringParamters
        {
            get { return connectionStringParamters; }
            set { connectionStringParamters = value; }
        }

        public string User
        {
            get { return user; }
            // Assigning any value, including null, turns Windows authentication off, so
            // GetConnectionString emits User ID and Password instead of Trusted_Connection.
            set
            {
                WindowsAuthentication = false;
                user = value;
            }
        }

        public string Password
        {
            get { return password; }
            // Like User, any assignment clears WindowsAuthentication; if only one of the two is
            // set, the other is null and string.Format renders it empty.
            set
            {
                WindowsAuthentication = false;
                password = value;
            }
        }

        /// <summary>
        /// database must not be null, because GetConnectionString lowercases it without a check.
        /// </summary>
        public DatabaseUtils(string server, string database, string connectionStringParamters = "")
        {

            this.server = server;
            this.database = database;
            this.connectionStringParamters = connectionStringParamters;
        }

        /// <summary>
        /// Targets master on the local default instance through the single-argument constructor.
        /// </summary>
        public DatabaseUtils() : this("master")
        {


        }

        /// <summary>
        /// Uses server "." and no extra parameters; WindowsAuthentication keeps its default of
        /// true.
        /// </summary>
        public DatabaseUtils(string database)
        {
            this.server = ".";
            this.database = database;
            this.connectionStringParamters = "";
        }

        /// <summary>
        /// Default authentication mode; the User and Password setters clear it, and it can be set
        /// back directly.
        /// </summary>
        public bool WindowsAuthentication = true;

        /// <summary>
        /// Splits the script on GO lines and runs each batch in order on one connection; a failing
        /// batch stops the rest, and batches already run stay applied.
        /// </summary>
        public void RunScript(string sqlScript)
        {
            RunInConnection(connection => connection.RunScript(sqlScript));
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows.
        /// </summary>
        public object RunCommand(string commandText)
        {
            return RunInConnection(connection => connection.RunCommand(commandText, c => c.ExecuteScalar()));
        }

        /// <summary>
        /// With a transaction, the command runs on that transaction's already open connection so it
        /// joins the transaction; without one, a fresh connection is opened and disposed around the
        /// call.
        /// </summary>
        public object RunCommand(string commandText, Func<IDbCommand, object> commandAction, IDbTransaction transaction = null, Action<IDbCommand> customizeCommand = null)
        {
            if (transaction != null)
                return transaction.Connection.RunCommand(commandText, commandAction, transaction, customizeCommand);
            return RunInConnection(connection => connection.RunCommand(commandText, commandAction, transaction, customizeCommand));
        }



        /// <summary>
        /// Example: server ".", database "master", Windows authentication and no extra parameters
        /// give "Data Source=.;Initial Catalog=master;Trusted_Connection=Yes;".
        /// </summary>
        public string GetConnectionString()
        {
            var connectionString = "Data Source={0};Initial Catalog={1};";
            // && binds tighter than ||, so a database name containing ".mdf" enters this branch
            // even when server is null; database is lowercased without a check and must not be
            // null.
            if (server != null && server.ToLower().StartsWith("(localdb)") || database.ToLower().Contains(".mdf"))
            {
                // This assigns the field, so later connection strings keep the LocalDB server.
                if (server == ".")
                    server = DefaultLocalDbInstance;
                // For master only the server is named, leaving the instance's default database.
                if (database == "master")
                    connectionString = "Server={0};";
                else if (database.ToLower().Contains(".mdf"))
                {
                    // Example: server "." and database "C:\db\app.mdf" give "Server=" plus
                    // DefaultLocalDbInstance, then ";AttachDbFilename=C:\db\app.mdf;", before the
                    // credential part.
                    connectionString = "Server={0};AttachDbFilename={1};";
                }
            }
            string userData;
            if (WindowsAuthentication)
                userData = "Trusted_Connection=Yes";
            else
                userData = string.Format("User ID={0};Password={1}", User, Password);
            // The credential part and connectionStringParamters are joined by a semicolon, so the
            // string ends with one when no extra parameters are set.
            return string.Format(connectionString, server, database) + string.Format("{0};{1}",userData, connectionStringParamters);
        }


        public void CreateDatabase(string databaseName)
        {
            var script = GetCreateDatabaseScript(databaseName);
            ExecuteNonQuery(script);
        }

        /// <summary>
        /// Example: databaseName "Shop", filesLocation "D:\Data", no file names and recovery true
        /// move logical file "Shop" to D:\Data\Shop.mdf and "Shop_Log" to D:\Data\Shop.ldf;
        /// recovery false appends NORECOVERY, leaving the database restoring so further backups can
        /// be applied.
        /// </summary>
        public void RestoreBackup(string databaseName, string backupFile, string filesLocation, string dataFileName = null, string logFileName = null, bool recovery = true)
        {
            // The logical names default to databaseName with any extension removed; they must
            // match the logical file names stored in the backup for MOVE to succeed.
            dataFileName = dataFileName ?? Path.GetFileNameWithoutExtension(databaseName);
            logFileName = logFileName ?? dataFileName + "_Log";
            var script = string.Format(@"RESTORE DATABASE {0}
									FROM DISK = '{1}'
									WITH MOVE '{2}' TO '{3}\{4}', MOVE '{5}' TO '{3}\{6}'{7}",
                databaseName,
                backupFile,
                dataFileName,
                filesLocation,
                databaseName + ".mdf",
                logFileName,
                databaseName + ".ldf",
                recovery ? null : ",  NORECOVERY");
            ExecuteNonQuery(script);
        }


        /// <summary>
        /// additionalParameters is appended after the name unchanged, so it must be text that is
        /// valid there in CREATE DATABASE.
        /// </summary>
        public string GetCreateDatabaseScript(string databaseName, string additionalParameters = "")
        {
            var createDatabaseScript = string.Format("CREATE DATABASE {0} {1}", databaseName, additionalParameters);
            return createDatabaseScript;
        }

        /// <summary>
        /// Relies on COUNT(*) coming back as a boxed int; the comparison is against the Name column
        /// of sysdatabases.
        /// </summary>
        public bool DatabaseExists(string databaseName)
        {
            var script = GetDatabaseExistsScript(databaseName);
            return (int)ExecuteScalar(script) > 0;
        }


        public string GetDatabaseExistsScript(string databaseName)
        {
            var exists = string.Format("SELECT COUNT(*) FROM master.dbo.sysdatabases WHERE Name='{0}'", databaseName);
            return exists;
        }

        /// <summary>
        /// SELECT name FROM master.dbo.sysdatabases"
        /// </summary>
        /// <returns></returns>
        public List<string> GetDatabases()
        {
            // Every name is materialised before returning, because the reader is gone once its
            // connection is disposed.
            return ExecuteReaderSelect("SELECT name FROM master.dbo.sysdatabases", reader => reader["name"].ToString()).ToList();
        }

        /// <summary>
        /// Collects all rows into a list while the connection is open, so the result stays usable
        /// after it is disposed; only the first result set is read.
        /// </summary>
        public IEnumerable<T> ExecuteReaderSelect<T>(string commandText, Func<IDataReader, T> selector)
        {
            var results = new List<T>();
            ExecuteReaderOnEachRow(commandText, 0, reader => results.Add(selector(reader)));
            return results;
        }

        /// <summary>
        /// Sends the drop-if-exists and create statements as one batch through ExecuteNonQuery
        /// rather than splitting them with RunScript.
        /// </summary>
        public void RecreateDatabase(string databaseName)
        {
            var script = GetRecreateDatabaseScript(databaseName);
            ExecuteNonQuery(script, null);
        }

        /// <summary>
        ///   GetDropDatabaseScript() + "\r\n" + GetRecreateDatabaseScript();
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="additionParameters"></param>
        /// <returns></returns>
        public string GetRecreateDatabaseScript(string databaseName, string additionParameters = "")
        {
            return GetDropDatabaseScript(databaseName, ifExists: true, forceDrop: true) + "\r\n" + GetCreateDatabaseScript(databaseName, additionParameters);
        }


        /// <summary>
        /// Returns the count reported by the provider; SqlClient reports -1 for statements such as
        /// CREATE or DROP DATABASE.
        /// </summary>
        protected int ExecuteNonQuery(string commandText, Action<IDbCommand> customizeCommand = null)
        {
            return (int)RunCommand(commandText, command => command.ExecuteNonQuery(), customizeCommand: customizeCommand);
        }

        public object ExecuteScalar(string commandText, IDbTransaction transaction = null)
        {
            return RunCommand(commandText, command => command.ExecuteScalar(), transaction: transaction);
        }

        public void ExecuteReader(string commandText, Action<IDataReader> dataReaderAction)
        {
            ExecuteReader(commandText, 0, dataReaderAction);
        }

        /// <summary>
        /// resultNumber counts the result sets skipped before the action sees the reader; the
        /// action must consume the reader before returning, because the connection is disposed
        /// right after.
        /// </summary>
        public void ExecuteReader(string commandText, int resultNumber, Action<IDataReader> dataReaderAction,  IDbTransaction transaction = null)
        {
            RunInConnection(connection => connection.ExecuteReader(commandText, dataReaderAction, resultNumber));
        }

        /// <summary>
        /// As an iterator, this connects only when enumeration starts and keeps the connection open
        /// until the loop ends or the enumerator is disposed. Every item is the same reader moved
        /// to its next row, so values must be read before advancing.
        /// </summary>
        public IEnumerable<IDataReader> ExecuteReaderLazy(string commandText)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                foreach (var reader in connection.ExecuteReaderLazy(commandText))
                {
                    yield return reader;
                }
            }
        }

        public void ExecuteReaderOnEachRow(string commandText, Action<IDataReader> dataReaderAction)
        {

            ExecuteReaderOnEachRow(commandText, 0, dataReaderAction);
        }

        /// <summary>
        /// Calls dataReaderAction once per row of the chosen result set, with the reader already
        /// positioned on that row.
        /// </summary>
        public void ExecuteReaderOnEachRow(string commandText, int resultNumber, Action<IDataReader> dataReaderAction)
        {
            RunInConnection(connection => connection.ExecuteReaderOnEachRow(commandText, dataReaderAction, resultNumber));
        }


        /// <summary>
        /// The two flags are passed by position to GetDropDatabaseScript's forceDrop and ifExists
        /// parameters.
        /// </summary>
        public void RemoveDatabase(string databaseName, bool forceDrop = false, bool ifExists = false)
        {
            var script = GetDropDatabaseScript(databaseName, forceDrop, ifExists);
            RunScript(script);
        }

        public string GetDropDatabaseScript(string databaseName, bool forceDrop = false, bool ifExists = false)
        {
            return GetDropDatabaseScriptLines(databaseName, forceDrop, ifExists).Join("\r\n", true);
        }

        /// <summary>
        /// Example: "Shop" with both flags yields IF (SELECT COUNT(*) ... Name='Shop') = 1, BEGIN,
        /// USE master, ALTER DATABASE [Shop] SET SINGLE_USER WITH ROLLBACK IMMEDIATE, DROP DATABASE
        /// [Shop], END.
        /// </summary>
        public List<string> GetDropDatabaseScriptLines(string databaseName, bool forceDrop = false, bool ifExists = false)
        {

            var lines = new List<string>();

            if (ifExists)
            {
                lines.Add(string.Format(@"IF ({0}) = 1", GetDatabaseExistsScript(databaseName)));
                lines.Add("BEGIN");
            }
            // Switching to master first keeps this session out of the database being dropped,
            // since DROP DATABASE refuses a database in use.
            lines.Add("USE master");
            // Single-user mode with immediate rollback disconnects other sessions so they cannot
            // block the drop.
            if (forceDrop)
                lines.Add(string.Format("ALTER DATABASE [{0}] SET  SINGLE_USER WITH ROLLBACK IMMEDIATE", databaseName));
            lines.Add(string.Format("DROP DATABASE [{0}]", databaseName));
            if (ifExists)
               lines.Add("END");
            return lines;
        }

        public void RemoveDatabase(string databaseName)
        {
            RemoveDatabase(databaseName, false, false);
        }

        /// <summary>
        /// Each call opens its own connection and disposes it when connectionAction returns or
        /// throws, so a returned value must not depend on the connection staying open.
        /// </summary>
        public T RunInConnection<T>(Func<IDbConnection, T> connectionAction)
        {
            using (var connection = GetConnection())
            {
                connection.Open();
                return connectionAction(connection);
            }
        }

        /// <summary>
        /// Adapts an Action to the generic overload by returning null.
        /// </summary>
        public void RunInConnection(Action<IDbConnection> action)
        {
            RunInConnection(connection =>
            {
                action(connection);
                return (object)null;
            });
        }

        /// <summary>
        /// Creates an unopened connection from the current settings; the caller owns it and must
        /// dispose it.
        /// </summary>
        public IDbConnection GetConnection()
        {
            return new SqlConnection(GetConnectionString());

        }

        /// <summary>
        /// The commit happens only after action returns normally; if it throws, the transaction is
        /// never committed and the connection is disposed. Commands inside action must carry the
        /// passed transaction, for example through RunCommand with its transaction argument, which
        /// reuses that connection.
        /// </summary>
        public void RunInTransaction(Action<IDbTransaction> action)
        {
            RunInConnection(connection =>
            {
                var transaction = connection.BeginTransaction();
                action(transaction);
                transaction.Commit();
            });
        }




        public void SaveDataToFileWithQuery(string query, string file, string delimiter = ",", bool firstRow = true, string emptyValue = "EMPTY", Func<string, bool> ignoreField = null, Encoding encoding = null)
        {
            RunInConnection(connection => connection.SaveDataToFileWithQuery(query, file, delimiter, firstRow, emptyValue, ignoreField, encoding));
        }

        /// <summary>
        /// Passes an empty replaceReturnsWith, so CR LF pairs inside values are removed from the
        /// output lines.
        /// </summary>
        public List<string> GetDelimitedData(string query, string delimiter = ",", bool firstRow = true, Func<string, bool> ignoreField = null, string emptyValue = "EMPTY")
        {
            return RunInConnection(connection => connection.GetDelimitedData(query, delimiter, firstRow, emptyValue, "", ignoreField));
        }


        public void SaveDataToFile(string table, string file, string columns = "*", string delimiter = ",",
            string orderColumn = null, Func<string, bool> ignoreField = null)
        {
            RunInConnection(connection =>
            {
                IDbConnectionExtensions.SaveDataToFile(connection, table, file, columns, delimiter, orderColumn, ignoreField);
            });
        }


        /// <summary>
        /// Convenience form that declares a single cursor variable.
        /// </summary>
        public string GetCursorLoop(string query, string action, string variableName, string variableType = "VARCHAR(100)", string cursorName = "Rows")
        {
            return GetCursorLoop(query, action, new Dictionary<string, string>()
									  {
										  {variableName, variableType}
									  }, cursorName);
        }

        public string GetCursorLoop(string query, string action, Dictionary<string, string> variables, string cursorName = "Rows")
        {

            var sb = new StringBuilder();
            // Variables are declared and fetched in dictionary order, and that order must match
            // the column order of query.
            sb.AddLines(from pair in variables select string.Format("DECLARE @{0} {1}", pair.Key, pair.Value));
            sb.Add("DECLARE {0} CURSOR FOR", cursorName);
            sb.AddIndented("\t", query);
            sb.Add("OPEN " + cursorName);
            // The same FETCH is emitted before the loop and at the end of its body, so
            // @@FETCH_STATUS turns non-zero once rows run out and the loop ends.
            var fetchNextStatement = string.Format("FETCH NEXT FROM {0} INTO {1}", cursorName, variables.Select(pair => "@" + pair.Key).Join(","));
            sb.Add(fetchNextStatement);
            sb.Add("WHILE @@FETCH_STATUS = 0");
            sb.Add("BEGIN");
            sb.Add("\t" + action);
            sb.Add("\t" + fetchNextStatement);
            sb.Add("END");
            sb.Add("CLOSE " + cursorName);
            sb.Add("DEALLOCATE " + cursorName);
            return sb.ToString();
        }

        public bool BackupInProgress(string databaseName)
        {
            return CommandInProgress(databaseName, "BACKUP DATABASE");
        }

        /// <summary>
        /// Returns the status text, such as ONLINE, or null when no database has that name.
        /// </summary>
        public string GetDatabaseStatus(string databaseName)
        {
            return (string)ExecuteScalar(
                string.Format(
                    "SELECT DATABASEPROPERTYEX(name, 'Status') AS DB_Status FROM master.dbo.sysdatabases WHERE name = '{0}'",
                    databaseName));
        }

        /// <summary>
        /// Counts requests currently executing in the named database whose command column equals
        /// command; the text must match the value sys.dm_exec_requests reports.
        /// </summary>
        private bool CommandInProgress(string databaseName, string command)
        {
            var count = (int)ExecuteScalar(
                string.Format(
                    "SELECT COUNT(*) FROM sys.dm_exec_requests r JOIN sys.sysdatabases d ON r.database_id=d.dbid WHERE command = '{0}' AND d.name = '{1}'",
                    command, databaseName));
            return count > 0;
        }



        /// <summary>
        /// Snapshots are dropped like any database, with no forced disconnection or existence
        /// check.
        /// </summary>
        public void RemoveSnapshot(string snapshotName)
        {
            RemoveDatabase(snapshotName);
        }

        public void CreateSnapshot(string databaseName, string snapshotName, string snapshotFilePath = null)
        {
            // Without a path, one is derived from the source's first physical file through
            // ChangeFileName with snapshotName plus ".ss"; GetFilePath can return null when the
            // database exists but no file carries its name.
            if (snapshotFilePath == null)
                snapshotFilePath = GetFilePath(databaseName).ChangeFileName(snapshotName + ".ss");
            // Made absolute because the path goes into the CREATE DATABASE statement the server
            // runs.
            snapshotFilePath = Path.GetFullPath(snapshotFilePath);
            ExecuteNonQuery(GetCreateSnapshotScript(databaseName, snapshotName, snapshotFilePath));
        }

        /// <summary>
        /// Looks up sys.master_files by the logical file name equal to databaseName and takes the
        /// row with the lowest database_id; null is returned only when the database exists,
        /// otherwise an ApplicationException is thrown.
        /// </summary>
        public string GetFilePath(string databaseName)
        {
            var location = (string)RunCommand(string.Format("SELECT TOP 1 physical_name FROM sys.master_files WHERE name='{0}' ORDER BY database_id", databaseName));
            if (location == null)
            {
                if (DatabaseExists(databaseName) == false)
                    throw new ApplicationException(string.Format("Database '{0}' does not exists", databaseName));
            }
            return location;
        }



        /// <summary>
        /// The snapshot file is declared under the logical name databaseName, so the source's data
        /// file must carry that logical name.
        /// </summary>
        public string GetCreateSnapshotScript(string databaseName, string snapshotName, string snapshotFilePath)
        {
            return string.Format(@"CREATE DATABASE {1}
										ON
										(
											NAME={0},
											FILENAME='{2}'
										)
										AS SNAPSHOT OF {0}", databaseName, snapshotName, snapshotFilePath);
        }

        /// <summary>
        /// customizeCommand can adjust the command, for example its CommandTimeout, before it runs.
        /// </summary>
        public void RestoreSnapshot(string databaseName, string snapshotName, Action<IDbCommand> customizeCommand = null)
        {
            ExecuteNonQuery(GetRestoreSnapshotScript(databaseName, snapshotName), customizeCommand);
        }

        public string GetRestoreSnapshotScript(string databaseName, string snapshotName)
        {
            return string.Format(@"RESTORE DATABASE {0}
								   FROM DATABASE_SNAPSHOT = '{1}'", databaseName, snapshotName);
        }

        /// <summary>
        /// The file path is read before the drop because the catalog row disappears with the
        /// snapshot; with forceFileRemove set, a missing snapshot makes GetFilePath throw before
        /// ifExists can take effect.
        /// </summary>
        public void DropSnapshot(string snapshotName, bool ifExists = false, bool forceFileRemove = false)
        {
            string location = null;
            if (forceFileRemove)
                location = GetFilePath(snapshotName);
            ExecuteNonQuery(GetDropDatabaseScript(snapshotName, ifExists: ifExists));
            // The file is deleted only after the drop statement has completed.
            if (forceFileRemove && location != null)
                File.Delete(location);

        }


        /// <summary>
        /// Takes the device of the newest backup set by finish date; the as cast yields null when
        /// msdb holds no backup of that database.
        /// </summary>
        public string GetBackupFile(string databaseName)
        {
            var commandText = string.Format(@"SELECT TOP 1 BM.physical_device_name
											FROM msdb.dbo.backupset B
											INNER JOIN msdb.dbo.backupmediafamily BM ON BM.media_set_id = B.media_set_id
											WHERE B.database_name = '{0}'
											ORDER BY [backup_finish_date] DESC", databaseName);
            return ExecuteScalar(commandText) as string;
        }

        /// <summary>
        /// differential adds WITH DIFFERENTIAL, which writes only the changes since the last full
        /// backup.
        /// </summary>
        public void BackupDatabase(string databaseName, string backupFile, bool differential = false)
        {
            var backupDatabase = string.Format(@"BACKUP DATABASE [{0}] TO  DISK = N'{1}'{2}",
                databaseName, backupFile, differential ? " WITH DIFFERENTIAL" : null);
            ExecuteNonQuery(backupDatabase);
        }
    }
}
