/*
 * Extension methods that run T-SQL on an IDbConnection the caller has already opened; none of them
 * open or close it. Every command is created by CreateCommand and run by RunCommand, which
 * attaches an optional transaction and caller customisation, and the reader, script and export
 * helpers all go through it. RunScript splits text into batches on GO lines and runs them in
 * order. GetDelimitedData turns a query result into delimited text lines, which
 * SaveDataToFileWithQuery and SaveDataToFile write to a file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Commons.Foundation;

namespace Commons.Database
{
    public static class IDbConnectionExtensions
    {
        /// <summary>
        /// Without commandAction the command runs as a scalar query; the result is whatever
        /// commandAction returns, so a reader or row count comes back boxed as object.
        /// </summary>
        public static object RunCommand(this IDbConnection connection, string commandText, Func<IDbCommand, object> commandAction = null, IDbTransaction transaction = null, Action<IDbCommand> customizeCommand = null)
        {
            var command = CreateCommand(connection, commandText);
            if (transaction != null)
                command.Transaction = transaction;
            // customizeCommand is applied through Call after the transaction is attached and
            // before execution, so it can still change the timeout, text or transaction.
            customizeCommand.Call(command);
            if (commandAction == null)
                commandAction = c => c.ExecuteScalar();
            return commandAction(command);
        }
        /// <summary>
        /// Skips resultNumber result sets with NextResult before calling dataReaderAction; this
        /// overload does not close the reader.
        /// </summary>
        public static void ExecuteReader(this IDbConnection connection, string commandText, Action<IDataReader> dataReaderAction, int resultNumber = 0, Action<IDbCommand> customizeCommand = null)
        {
            var reader = ExecuteReader(connection, commandText, customizeCommand);
            for (int i = 0; i < resultNumber; i++)
                reader.NextResult();

            dataReaderAction(reader);
        }

        public static IDataReader ExecuteReader(this IDbConnection connection, string commandText,  Action<IDbCommand> customizeCommand = null)
        {
            return (IDataReader)RunCommand(connection, commandText, command => command.ExecuteReader(), customizeCommand: customizeCommand);
        }

        public static void ExecuteReaderOnEachRow(this IDbConnection connection, string commandText, Action<IDataReader> dataReaderAction, int resultNumber = 0, Action<IDbCommand> customizeCommand = null)
        {
            ExecuteReader(connection, commandText, reader =>
                                                   {
                                                       while (reader.Read())
                                                           dataReaderAction(reader);
                                                       // Closing the reader frees the connection for the
                                                       // next command, which SqlClient requires unless
                                                       // multiple active result sets are enabled.
                                                       reader.Close();
                                                   }, resultNumber, customizeCommand);
        }

        /// <summary>
        /// The reader is disposed when enumeration completes or is abandoned; each yielded item is
        /// the same reader on its next row.
        /// </summary>
        public static IEnumerable<IDataReader> ExecuteReaderLazy(this IDbConnection connection, string commandText)
        {
            using (IDataReader reader = ExecuteReader(connection, commandText))
            {
                while (reader.Read())
                {
                    yield return reader;
                }
            }
        }


        /// <summary>
        /// Empty or whitespace-only batches, such as those between consecutive GO lines, are
        /// skipped.
        /// </summary>
        public static void RunScript(this IDbConnection connection, string sqlScript, Action<IDbCommand> customizeCommand = null)
        {
            var stringReader = new StringReader(sqlScript);
            string commandText;
            while ((commandText = ReadNextStatement(stringReader)) != null)
            {
                if (commandText.Trim() != "")
                    RunCommand(connection, commandText, customizeCommand: customizeCommand);
            }
        }

        /// <summary>
        /// Returns the lines up to the next GO line, or the remaining lines at end of input, and
        /// null once nothing is left. Example: "A\r\nGO\r\nB" gives "A", then "B" with a trailing
        /// new line (only GO-ended batches are trimmed), then null.
        /// </summary>
        private static string ReadNextStatement(TextReader reader)
        {
            var statement = new StringBuilder();
            while (true)
            {
                var line = reader.ReadLine();
                if (line == null)
                {
                    if (statement.Length > 0)
                    {
                        return statement.ToString();
                    }
                    return null;
                }
                // A GO line, in any case and with surrounding spaces ignored, ends the batch and
                // is not included; "GO 5" or GO followed by a comment does not match.
                if (line.Trim().ToUpper() == "GO")
                    break;

                statement.Append(line + Environment.NewLine);
            }
            return statement.ToString().Trim('\r', '\n');
        }

        /// <summary>
        /// The default timeout is 600 seconds, and no caller here passes another value.
        /// </summary>
        private static IDbCommand CreateCommand(IDbConnection connection, string commandText, int commandTimeout = 600)
        {
            var command = connection.CreateCommand();
            command.CommandTimeout = commandTimeout;
            command.CommandText = commandText;
            return command;
        }



        /// <summary>
        /// Reads the result inside RunCommand's commandAction and returns null from it, gathering
        /// the lines in the captured list instead.
        /// </summary>
        public static List<string> GetDelimitedData(this IDbConnection connection, string query, string delimiter = ",", bool firstRow = true, string emptyValue = "EMPTY", string replaceReturnsWith = "", Func<string, bool> ignoreField = null)
        {

            var lines = new List<string>();
            connection.RunCommand(query, command =>
                                         {
                                             var reader = command.ExecuteReader();
                                             // The header holds only the columns ignoreField does
                                             // not reject, so it stays aligned with the data rows,
                                             // which skip the same columns.
                                             if (firstRow)
                                             {
													var columns = new List<string>();
													for (int i = 0; i < reader.FieldCount; i++)
													{
														var columnName = reader.GetName(i);
														if (ignoreField == null || ignoreField(columnName) == false)
															columns.Add(columnName);
													}
                                                 lines.Add(string.Join(delimiter, columns.ToArray()));
                                             }
                                             while (reader.Read())
                                             {
                                                 var data = new List<string>();

                                                 for (int i = 0; i < reader.FieldCount; i++)
                                                 {
														 var columnName = reader.GetName(i);
														 if (ignoreField != null && ignoreField(columnName))
															 continue;

                                                     var value = reader.GetValue(i);
													 string str;
													 // NULL becomes an empty field, bool becomes 1 or 0,
													 // and an empty string becomes emptyValue, so NULL
													 // and "" stay distinguishable; a row (NULL, true,
													 // "") with "," gives ",1,EMPTY".
													 if (value == DBNull.Value)
														 str = "";
													 else if (value is bool)
														 str = (bool) value ? "1" : "0";
													 else
													 {
														 str = value.ToString();
														 if (str == "")
															 str = emptyValue;
													 }
                                                     // Only CR LF pairs are replaced; a null
                                                     // replaceReturnsWith keeps line breaks inside
                                                     // values.
                                                     if (replaceReturnsWith != null)
                                                         str = str.Replace("\r\n", replaceReturnsWith);
                                                     data.Add(str);
                                                 }
                                                 lines.Add(string.Join(delimiter, data.ToArray()));
                                             }
                                             reader.Close();
                                             return null;
                                         });
            return lines;

        }


        /// <summary>
        /// encoding is passed to FileUtil.WriteAllLines as given, including null.
        /// </summary>
        public static void SaveDataToFileWithQuery(this IDbConnection connection, string query, string file, string delimiter = ",", bool firstRow = true, string emptyValue = "EMPTY", Func<string, bool> ignoreField = null, Encoding encoding = null)
        {
            var lines = connection.GetDelimitedData(query, delimiter, firstRow, emptyValue, ignoreField: ignoreField);
            FileUtil.WriteAllLines(file, lines.ToArray(), encoding);
        }


        /// <summary>
        /// ORDER BY is appended before formatting; table "Orders", columns "*" and orderColumn "Id"
        /// give "SELECT * FROM Orders ORDER BY Id". The header row and the EMPTY marker use the
        /// defaults.
        /// </summary>
        public static void SaveDataToFile(this IDbConnection connection, string table, string file, string columns = "*", string delimiter = ",", string orderColumn = null, Func<string, bool> ignoreField = null)
        {
            var query = "SELECT {0} FROM {1}";
			if (orderColumn != null)
				query += " ORDER BY " + orderColumn;
            connection.SaveDataToFileWithQuery(string.Format(query, columns, table), file, delimiter, ignoreField: ignoreField);
        }

    }
}
