/*
 * Tests Lcd's detection of a second screen and its bounds, and that asking for the second LCD runs
 * DisplaySwitch with /extend. The fixture starts Xvfb, points DISPLAY at it, plants an executable
 * script under a temp SystemRoot, and in Dispose stops the server and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using CustomerDisplay;
using Xunit;

// Two monitors are an X server of two Xinerama screens, started for this test; DisplaySwitch.exe
// is a script under %SystemRoot%\Sysnative that notes its arguments.
public class LcdTests : IDisposable
{
    /// <summary>
    /// -displayfd 1 makes Xvfb print the display number it picked to standard output. Redirecting
    /// that output requires UseShellExecute false.
    /// </summary>
    private readonly Process xServer = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 +xinerama -screen 0 1024x768x24 -screen 1 800x600x24")
    {
        UseShellExecute = false,
        RedirectStandardOutput = true
    });

    private readonly string systemRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public LcdTests()
    {
        // ReadLine blocks until Xvfb prints its display number, so DISPLAY is set before any test
        // creates an Lcd.
        Environment.SetEnvironmentVariable("DISPLAY", ":" + xServer.StandardOutput.ReadLine());
        Directory.CreateDirectory(Path.Combine(systemRoot, "Sysnative"));
        // The script writes its arguments to a file named args beside itself, which the test reads
        // back.
        File.WriteAllText(Path.Combine(systemRoot, "Sysnative", "DisplaySwitch.exe"), "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/args\"\n");
        chmod(Path.Combine(systemRoot, "Sysnative", "DisplaySwitch.exe"), 0x1ED); // 0755
        Environment.SetEnvironmentVariable("SystemRoot", systemRoot);
    }

    public void Dispose()
    {
        xServer.Kill();
        xServer.WaitForExit();
        Directory.Delete(systemRoot, true);
    }

    [Fact]
    public void SecondLcdRectangleExtendsTheDesktopAndGivesTheSecondScreensBounds()
    {
        var lcd = new Lcd();

        Assert.True(lcd.HasSecondLcd);
        // 800x600 is the size given to screen 1 on the Xvfb command line.
        Assert.Equal(new Size(800, 600), lcd.SecondLcdRectangle().Size);
        Assert.Equal("/extend", File.ReadAllText(Path.Combine(systemRoot, "Sysnative", "args")).Trim());
    }

    [DllImport("libc")] private static extern int chmod(string path, int mode);
}
