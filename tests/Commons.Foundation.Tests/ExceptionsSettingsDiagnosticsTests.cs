/*
 * Exercises the foundation library's shared static services: ExceptionHandler with its reporters
 * and PresentException callback, the map that translates type and method names in stack traces,
 * the order in which Settings looks up a key, the Diagnostics context with its scopes, and
 * Logger's trace output. Each test sets the statics it needs up front and puts them back in a
 * finally block or at its end, so the next test starts from the same state. NewFolder gives tests
 * that write files a fresh directory, so Directory.GetFiles sees only that test's output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Commons.Foundation;
using Xunit;

// ExceptionHandler, Diagnostics and the environment are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ExceptionsSettingsDiagnosticsTests
{
    /// <summary>
    /// Creates a uniquely named empty directory under the temp path, named by a GUID in "N" format
    /// (32 hex digits). The directory is not removed afterwards.
    /// </summary>
    static string NewFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void HandledExceptionIsSavedAsExcReportWithInnerExceptionAndDiagnosticsContext()
    {
        var folder = NewFolder();
        // Clearing first means only the file reporter runs, so exactly one report lands in folder.
        // The list is static, so it is cleared again in finally.
        ExceptionHandler.ExceptionReporters.Clear();
        ExceptionHandler.ExceptionReporters.Add(new FileSystemExceptionReporter { Folder = folder });
        Diagnostics.Reset();
        // The thread name and this property are what the report's Context element later holds as
        // "Sale-Invoice=12": the name, a dash, then key=value.
        Diagnostics.CurrentThreadName = "Sale";
        Diagnostics.Set("Invoice", "12");
        try
        {
            // No rethrow callback is passed, and no catch follows, so the call must return
            // normally. The report is then read back from disk.
            ExceptionHandler.HandleExceptions(() => { throw new InvalidOperationException("outer", new ArgumentException("inner")); });
        }
        finally
        {
            ExceptionHandler.ExceptionReporters.Clear();
            Diagnostics.Reset();
        }
        // Single fails the test if the reporter wrote no file or more than one.
        var file = Directory.GetFiles(folder).Single();
        Assert.EndsWith(".exc", file);
        Assert.Contains("-InvalidOperationException-", Path.GetFileName(file));
        var root = XDocument.Load(file).Root;
        Assert.Equal("outer", root.Element("Message").Value);
        Assert.Equal("inner", root.Element("InnerException").Element("Message").Value);
        Assert.Equal("Sale-Invoice=12", root.Element("Context").Value);
        // The stack trace names this test class because the throwing lambda is compiled into it.
        Assert.Contains("ExceptionsSettingsDiagnosticsTests", root.Element("StackTrace").Value);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HandleExceptionsRethrowsOnlyWhenTheCallbackSaysSo(bool rethrow)
    {
        var reported = new List<Exception>();
        // Removing the same method group later works because delegate equality compares target and
        // method.
        ExceptionHandler.PresentException += reported.Add;
        try
        {
            Action run = () => ExceptionHandler.HandleExceptions(() => { throw new ApplicationException("x"); }, e => rethrow);
            if (rethrow) Assert.Throws<ApplicationException>(run); else run();
        }
        finally { ExceptionHandler.PresentException -= reported.Add; }
        // With rethrow true, the exception reaches the caller and nothing is presented. With
        // false, it is presented once and swallowed.
        Assert.Equal(rethrow ? 0 : 1, reported.Count);
    }

    [Fact]
    public void ObfuscatedStackTraceIsTranslatedWithTheComponentMap()
    {
        // The map sits in the base directory, named after the component plus .xmap. Each e element
        // pairs a Value found in a stack trace with the Name that replaces it.
        var map = PathUtil.GetPathFromBaseDirectory("FoundationTestApp.xmap");
        File.WriteAllText(map, "<map><e Value=\"xa1\" Name=\"Invoice\" /><e Value=\"xb2\" Name=\"Save\" /></map>");
        try
        {
            ExceptionHandler.CurrentComponent = "FoundationTestApp";
            // Worked case: xa1 becomes Invoice and xb2 becomes Save. Text with no mapped value, as
            // on the next line, comes back unchanged.
            Assert.Equal("at Invoice.Save()", ExceptionDeobfuscator.Deobfuscate("at xa1.xb2()"));
            Assert.Equal("at A.B()", ExceptionDeobfuscator.Deobfuscate("at A.B()"));
        }
        finally
        {
            ExceptionHandler.CurrentComponent = null;
            File.Delete(map);
        }
    }

    [Fact]
    public void SettingsTakeEnvironmentThenTxtFileThenAppSettings()
    {
        // A full path as the key makes Settings read name + ".txt". Before that file exists, the
        // lookup yields null.
        var name = Path.Combine(NewFolder(), "Key");
        Assert.Null(Settings.System[name]);
        // The spaces and line break around the file's text are trimmed from the value.
        File.WriteAllText(name + ".txt", " from file \r\n");
        Assert.Equal("from file", Settings.System[name]);

        // A key starting with @ is looked up as a .txt file in the base directory, named by the
        // key without the @.
        File.WriteAllText(PathUtil.GetPathFromBaseDirectory("FoundationTestKey.txt"), "from base");
        try { Assert.Equal("from base", Settings.System["@FoundationTestKey"]); }
        finally { File.Delete(PathUtil.GetPathFromBaseDirectory("FoundationTestKey.txt")); }
        // Once the file is deleted, the lookup falls back to appSettings, which the test
        // configuration must supply for this key.
        Assert.Equal("from appSettings", Settings.System["@FoundationTestKey"]);

        // An environment variable named by the key takes precedence over the appSettings value
        // just seen.
        Environment.SetEnvironmentVariable("FoundationTestKey", "from environment");
        try { Assert.Equal("from environment", Settings.System["@FoundationTestKey"]); }
        finally { Environment.SetEnvironmentVariable("FoundationTestKey", null); }
    }

    [Fact]
    public void DiagnosticsScopeDropsItsPropertiesButKeepsThemWhileAFailureIsReported()
    {
        Diagnostics.Reset();
        Diagnostics.CurrentThreadName = "Sale";
        Diagnostics.Set("User", "admin");
        // Disposing the scope removes the properties set inside it. Values set before it stay.
        using (new DiagnosticsScope())
        {
            Diagnostics.Set("Factor", "7");
            // GetString joins key=value pairs with semicolons in the order they were set, without
            // the thread name.
            Assert.Equal("User=admin;Factor=7", Diagnostics.GetString());
        }
        // GetAllString puts the thread name and a dash in front. Factor is gone because the scope
        // has ended.
        Assert.Equal("Sale-User=admin", Diagnostics.GetAllString());

        // RunInScope rethrows the failure and leaves Factor=8 in place, so a reporter at that
        // point still sees it.
        Assert.Throws<ApplicationException>(() => Diagnostics.RunInScope(() =>
        {
            Diagnostics.Set("Factor", "8");
            throw new ApplicationException();
        }));
        Assert.Equal("User=admin;Factor=8", Diagnostics.GetString());
        // Starting a new scope drops the Factor=8 left by the failed run, leaving only User.
        Diagnostics.StartScope();
        Assert.Equal("User=admin", Diagnostics.GetString());
        Diagnostics.Set("Factor", "9");
        Diagnostics.StartScope();
        // A property set in an outer scope stays visible inside a nested one.
        Assert.Equal("User=admin;Factor=9", Diagnostics.GetString());
        Diagnostics.EndScope();
        Diagnostics.EndScope();
        // The two EndScope calls match the two StartScope calls. A third, unmatched call throws.
        Assert.Throws<ApplicationException>(() => Diagnostics.EndScope());
        Diagnostics.Reset();
    }

    /// <summary>
    /// Collects everything written through Trace so the test can search it. Write and WriteLine
    /// both append.
    /// </summary>
    class Listener : TraceListener
    {
        public string Text = "";
        public override void Write(string message) { Text += message; }
        public override void WriteLine(string message) { Text += message + "\n"; }
    }

    [Fact]
    public void LoggerFormatsAndWritesToDebugOutput()
    {
        var listener = new Listener();
        Trace.Listeners.Add(listener);
        // The message uses format placeholders: "saved {0} rows" with 3 gives "saved 3 rows". The
        // listener is removed in finally so later tests don't feed it.
        try { Logger.Debug("saved {0} rows", 3); }
        finally { Trace.Listeners.Remove(listener); }
        Assert.Contains("saved 3 rows", listener.Text);
    }
}
