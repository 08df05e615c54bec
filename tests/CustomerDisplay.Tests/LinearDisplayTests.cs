/*
 * Tests LinearDisplay's output bytes, its argument checks and its port check by capturing what it
 * writes. The constructor creates a pseudo-terminal and links its slave to a port path unique to
 * this process. Display builds a LinearDisplay, then swaps its port's stream through private
 * fields so writes go to the pty. Read collects bytes from the master end until enough arrive.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using CustomerDisplay;
using Xunit;

// The pole display is a pseudo-terminal: its slave end is linked under /dev as a serial port name
// and the test reads the display's bytes from its master end. Mono's SerialPort.Open fails on a
// pseudo-terminal (it sets DTR with TIOCMGET, which ptys refuse), so the test hands the port
// Mono's own SerialPortStream over the slave end, already open.
public class LinearDisplayTests : IDisposable
{
    private readonly int master;
    /// <summary>
    /// The process id in the path keeps separate test processes from sharing one link.
    /// </summary>
    private readonly string port = "/dev/ttyUSBtest" + System.Diagnostics.Process.GetCurrentProcess().Id;

    public LinearDisplayTests()
    {
        master = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
        // grantpt and unlockpt must run before the slave end can be opened through the link.
        grantpt(master);
        unlockpt(master);
        // Any existing link at this path is removed first, since symlink fails when the path
        // exists.
        File.Delete(port);
        symlink(Marshal.PtrToStringAnsi(ptsname(master)), port);
    }

    public void Dispose()
    {
        File.Delete(port);
        close(master);
    }

    private LinearDisplay Display(LinearDisplay.CommandMode mode = LinearDisplay.CommandMode.Epson)
    {
        // The constructor needs the link in place, since a name with nothing behind it throws, as
        // UnknownPortIsRejected shows.
        var display = new LinearDisplay(port, mode, 9600, Parity.None, StopBits.One, 8, Handshake.None);
        var serialPort = Get(display, "_serialPort");
        // GetUninitializedObject skips the stream constructor, so its fields are filled in by hand
        // below.
        var stream = FormatterServices.GetUninitializedObject(typeof(SerialPort).Assembly.GetType("System.IO.Ports.SerialPortStream"));
        var fd = open(port, 2 | 0x100);
        // Applies to the open descriptor the same speed, parity, data bits, stop bits and
        // handshake the display was given.
        stream.GetType().GetMethod("set_attributes", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { fd, 9600, Parity.None, 8, StopBits.One, Handshake.None });
        Set(stream, "fd", fd);
        // A write timeout of -1 lets writes wait without a limit.
        Set(stream, "write_timeout", -1);
        Set(serialPort, "stream", stream);
        // Setting is_open to true lets the port accept writes without Open being called.
        Set(serialPort, "is_open", true);
        return display;
    }

    private static FieldInfo Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

    private static object Get(object o, string name) => Field(o, name).GetValue(o);

    private static void Set(object o, string name, object value) => Field(o, name).SetValue(o, value);

    /// <summary>
    /// Loops because one read can return fewer bytes than asked. A result of zero or less stops the
    /// loop, and the short buffer then fails the length check in the assertion.
    /// </summary>
    private byte[] Read(int count)
    {
        var buffer = new byte[0];
        while (buffer.Length < count)
        {
            var chunk = new byte[count - buffer.Length];
            var got = (int)read(master, chunk, (IntPtr)chunk.Length);
            if (got <= 0)
            {
                break;
            }

            buffer = buffer.Concat(chunk.Take(got)).ToArray();
        }

        return buffer;
    }

    [Fact]
    public void WriteLinePutsEachTextPaddedOnItsOwnLine()
    {
        Display().WriteLine(new[] { "Hi", null });

        // Each text is padded to 20 and null becomes 20 spaces. The first line is preceded by 11,
        // 13 and the second by 11, 13, 10, so 2 + 20 + 3 + 20 = 45 bytes.
        var expected = new byte[] { 11, 13 }.Concat(Encoding.ASCII.GetBytes("Hi".PadRight(20)))
            .Concat(new byte[] { 11, 13, 10 }).Concat(Encoding.ASCII.GetBytes(new string(' ', 20)));
        Assert.Equal(expected, Read(45));
    }

    [Fact]
    public void ClearScreenSendsEpsonInitialize()
    {
        Display().ClearScreen();
        Assert.Equal(new byte[] { 27, 64 }, Read(2));
    }

    [Theory]
    [InlineData(LinearDisplay.CommandMode.Epson, 1, "123456789012345678901", "Text can not be more than 20 characters")]
    [InlineData(LinearDisplay.CommandMode.Epson, 5, "x", "Line index can not be more than 4")]
    [InlineData(LinearDisplay.CommandMode.LD220, 1, "x", "This Command mode is not supported yet")]
    public void WriteLineRejects(LinearDisplay.CommandMode mode, int line, string text, string message)
    {
        // Epson rejects 21 characters and a line index of 5, and LD220 is refused outright. Each
        // case throws a plain Exception whose message is compared exactly.
        Assert.Equal(message, Assert.Throws<Exception>(() => Display(mode).WriteLine(line, text)).Message);
    }

    [Fact]
    public void UnknownPortIsRejected()
    {
        // A port name with no device behind it makes the constructor throw.
        Assert.Throws<Exception>(() => new LinearDisplay(port + "x", LinearDisplay.CommandMode.Epson, 9600, Parity.None, StopBits.One, 8, Handshake.None));
    }

    [DllImport("libc")] private static extern int posix_openpt(int flags);
    [DllImport("libc")] private static extern int grantpt(int fd);
    [DllImport("libc")] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);
    [DllImport("libc")] private static extern int symlink(string target, string path);
    [DllImport("libc")] private static extern int open(string path, int flags);
    [DllImport("libc")] private static extern int close(int fd);
    [DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
}
