/*
 * Checks Commons.Database in two ways. DatabaseUtils output (connection strings and SQL Server
 * scripts) is compared as text without a server. The connection extensions (scripts, scalar
 * commands, readers and file exports) run against a live PostgreSQL database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Commons.Database;
using Npgsql;
using Xunit;

public class DatabaseTests
{
    [Theory]
    [InlineData(".", "Shop", null, "", "Data Source=.;Initial Catalog=Shop;Trusted_Connection=Yes;")]
    [InlineData("srv", "Shop", "sa", "Timeout=5", "Data Source=srv;Initial Catalog=Shop;User ID=sa;Password=pw;Timeout=5")]
    [InlineData(@"(localdb)\x", "master", null, "", @"Server=(localdb)\x;Trusted_Connection=Yes;")]
    [InlineData(".", @"C:\d\Shop.mdf", null, "", @"Server=(localdb)\v11.0;AttachDbFilename=C:\d\Shop.mdf;Trusted_Connection=Yes;")]
    [InlineData(@"(localdb)\x", "Shop", null, "", @"Data Source=(localdb)\x;Initial Catalog=Shop;Trusted_Connection=Yes;")]
    public void ConnectionStringFollowsServerDatabaseAndAuthentication(string server, string database, string user, string parameters, string expected)
    {
        // Integrated security gives Trusted_Connection. A user adds User ID and Password, and the
        // extra parameters follow unchanged. Master on a (localdb) server leaves out the catalog
        // and uses Server=. An .mdf path switches to LocalDB with AttachDbFilename, whatever
        // server was given.
        var utils = new DatabaseUtils(server, database, parameters);
        if (user != null)
        {
            utils.User = user;
            utils.Password = "pw";
        }
        Assert.Equal(expected, utils.GetConnectionString());
    }

    [Fact]
    public void RecreateScriptDropsOnlyAnExistingDatabaseInSingleUserModeThenCreatesIt()
    {
        // The drop runs only when sysdatabases has the name. SINGLE_USER WITH ROLLBACK IMMEDIATE
        // first ends other sessions, so the drop isn't blocked by open connections.
        Assert.Equal(
            "IF (SELECT COUNT(*) FROM master.dbo.sysdatabases WHERE Name='Shop') = 1\r\nBEGIN\r\nUSE master\r\n" +
            "ALTER DATABASE [Shop] SET  SINGLE_USER WITH ROLLBACK IMMEDIATE\r\nDROP DATABASE [Shop]\r\nEND\r\nCREATE DATABASE Shop ",
            new DatabaseUtils().GetRecreateDatabaseScript("Shop"));
        Assert.Equal("USE master\r\nDROP DATABASE [Shop]", new DatabaseUtils().GetDropDatabaseScript("Shop"));
    }

    [Fact]
    public void CursorLoopDeclaresVariablesIndentsTheQueryAndFetchesBeforeAndInsideTheLoop()
    {
        var script = new DatabaseUtils().GetCursorLoop("SELECT a, b\r\nFROM t", "PRINT @a", new Dictionary<string, string> { { "a", "INT" }, { "b", "INT" } });
        var n = Environment.NewLine;
        // Variables are declared in dictionary order, and every query and body line gets a tab.
        // FETCH comes once before WHILE and again as the loop's last statement, so @@FETCH_STATUS
        // moves on each pass.
        Assert.Equal(string.Join(n, "DECLARE @a INT", "DECLARE @b INT", "DECLARE Rows CURSOR FOR", "\tSELECT a, b", "\tFROM t", "OPEN Rows",
            "FETCH NEXT FROM Rows INTO @a,@b", "WHILE @@FETCH_STATUS = 0", "BEGIN", "\tPRINT @a", "\tFETCH NEXT FROM Rows INTO @a,@b",
            "END", "CLOSE Rows", "DEALLOCATE Rows") + n, script);
    }

    // PostgreSQL on this machine (.ci/run creates the database); any ADO.NET connection serves.
    static NpgsqlConnection Open()
    {
        var connection = new NpgsqlConnection(Environment.GetEnvironmentVariable("FOROOSHGAH_TEST_DB")
            ?? "Host=localhost;Username=postgres;Password=postgres;Database=forooshgah_test");
        connection.Open();
        return connection;
    }

    [Fact]
    public void ScriptRunsBatchByBatchSplitOnGoLines()
    {
        using (var connection = Open())
        {
            // GO is recognised in any case and with spaces around it. The blank batch between the
            // two GO lines causes no error.
            connection.RunScript("CREATE TEMP TABLE go_test (id int)\r\n  go \r\nINSERT INTO go_test VALUES (1)\nGO\n\nGO\nINSERT INTO go_test VALUES (2)");
            // COUNT(*) is bigint in PostgreSQL, so this scalar comes back as a long, while SELECT
            // 1 below gives an int.
            Assert.Equal(2L, connection.RunCommand("SELECT COUNT(*) FROM go_test"));
            // RunCommand doesn't split on GO, so the server receives GO itself and rejects it.
            Assert.ThrowsAny<Exception>(() => connection.RunCommand("SELECT 1\nGO\nSELECT 2"));
        }
    }

    [Fact]
    public void ReadersVisitEachRowOfTheChosenResult()
    {
        using (var connection = Open())
        {
            var rows = new List<string>();
            connection.ExecuteReaderOnEachRow("SELECT 'a' UNION ALL SELECT 'b'", reader => rows.Add(reader.GetString(0)));
            // The last argument picks the result set by index: 1 skips SELECT 1 and reads 'c'.
            connection.ExecuteReaderOnEachRow("SELECT 1; SELECT 'c'", reader => rows.Add(reader.GetString(0)), 1);
            foreach (var reader in connection.ExecuteReaderLazy("SELECT 'd'"))
                rows.Add(reader.GetString(0));
            Assert.Equal(new[] { "a", "b", "c", "d" }, rows);
            Assert.Equal(1, connection.RunCommand("SELECT 1"));
        }
    }

    const string Rows = "(VALUES (1, 'a', true, 'x'), (2, '', false, 'line1\r\nline2'), (3, NULL, NULL, NULL)) AS t(id, name, ok, note)";

    [Fact]
    public void ExportWritesHeaderAndDelimitedRowsWithEmptyNullAndBitBooleans()
    {
        // Each export closes its reader, so one connection serves them all.
        var file = Path.GetTempFileName();
        using (var connection = Open())
        {
            // With note ignored and rows ordered by id, NULL becomes an empty field, an empty
            // string becomes EMPTY, and booleans become 1 and 0.
            connection.SaveDataToFile(Rows, file, delimiter: ";", orderColumn: "id", ignoreField: c => c == "note");
            Assert.Equal(new[] { "id;name;ok", "1;a;1", "2;EMPTY;0", "3;;" }, File.ReadAllLines(file));
            // GetDelimitedData puts the header first, removes line breaks inside values and turns
            // NULL into an empty string.
            Assert.Equal(new[] { "note", "x", "line1line2", "" }, connection.GetDelimitedData("SELECT note FROM " + Rows + " ORDER BY id"));
            // With firstRow set to false the header line is left out, and the file is written in
            // the given encoding.
            connection.SaveDataToFileWithQuery("SELECT name FROM " + Rows + " WHERE id = 1", file, firstRow: false, encoding: Encoding.Unicode);
            Assert.Equal("a" + Environment.NewLine, File.ReadAllText(file, Encoding.Unicode));
        }
        File.Delete(file);
    }
}
