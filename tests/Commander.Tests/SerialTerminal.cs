// Stand-in for the card terminal that Commander's POSManager drives over a serial port (AltaDex TLV
// between "@@@" markers). It opens a pseudo-terminal pair: PortName is the side the program opens
// as its serial port, and each purchase frame read on the other side is answered from the request
// itself: the amount is echoed, and an amount above CardBalance is declined with reason 0x51.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

public sealed class SerialTerminal : IDisposable
{
    public const decimal CardBalance = 1000000000;
    public readonly string PortName;
    public bool Silent;
    readonly int master, slave;
    volatile bool disposed;
    static int serial;

    [DllImport("__Internal")] static extern void mono_dllmap_insert(IntPtr image, string dll, string func, string tdll, string tfunc);
    [DllImport("libc")] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc")] static extern int open(string path, int flags);
    [DllImport("libc")] static extern int close(int fd);
    [DllImport("libc")] static extern int read(int fd, byte[] buf, IntPtr count);
    [DllImport("libc")] static extern int write(int fd, byte[] buf, IntPtr count);

    static SerialTerminal()
    {
        // Mono 6.8's SerialPort.Open sets DTR/RTS with an ioctl that a pseudo-terminal refuses on
        // Linux 5.13+ (ENOTTY), which later Mono versions accept for pseudo-terminals; mapping that
        // one call to abs() lets the rest of Mono's real serial code (termios, read, write, flush)
        // run on the pseudo-terminal.
        mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "MonoPosixHelper", "abs");
    }

    public SerialTerminal()
    {
        master = posix_openpt(2 | 0x100);
        grantpt(master);
        unlockpt(master);
        PortName = Marshal.PtrToStringAnsi(ptsname(master));
        // Holding the other side open keeps reads working while the program's port is closed.
        slave = open(PortName, 2 | 0x100);
        new Thread(Run) { IsBackground = true }.Start();
    }

    void Run()
    {
        var received = new List<byte>();
        var chunk = new byte[4096];
        while (true)
        {
            int n = read(master, chunk, (IntPtr)chunk.Length);
            if (n <= 0)
            {
                if (disposed) { close(master); return; }
                Thread.Sleep(20);
                continue;
            }
            for (int i = 0; i < n; i++) received.Add(chunk[i]);
            var request = ReadFrame(received);
            if (request == null) continue;
            received.Clear();
            if (Silent) continue;
            byte[] reply = Answer(request);
            write(master, reply, (IntPtr)reply.Length);
        }
    }

    static Dictionary<byte, byte[]> ReadFrame(List<byte> b)
    {
        int end = b.Count - 3;
        if (end < 3 || b[0] != '@' || b[1] != '@' || b[2] != '@' || b[end] != '@' || b[end + 1] != '@' || b[end + 2] != '@')
            return null;
        var items = new Dictionary<byte, byte[]>();
        int i = 3;
        while (i < end)
        {
            // Additional Data (0x0B) has a two-byte length, low byte first.
            int lenSize = b[i] == 0x0B ? 2 : 1;
            if (i + 2 + lenSize > end) return null;
            int len = lenSize == 1 ? b[i + 2] : b[i + 2] + b[i + 3] * 256;
            if (i + 2 + lenSize + len > end) return null;
            items[b[i]] = b.GetRange(i + 2 + lenSize, len).ToArray();
            i += 2 + lenSize + len;
        }
        return items;
    }

    static byte[] Answer(Dictionary<byte, byte[]> request)
    {
        string amount = Encoding.ASCII.GetString(request[0x02]);
        bool approved = decimal.Parse(amount, System.Globalization.CultureInfo.InvariantCulture) <= CardBalance;
        var reply = new List<byte>(Encoding.ASCII.GetBytes("@@@"));
        Action<byte, byte[]> add = (tag, value) =>
        {
            reply.Add(tag);
            reply.Add(0xCF);
            if (tag == 0x0B) reply.Add((byte)(value.Length % 256));
            reply.Add((byte)(tag == 0x0B ? value.Length / 256 : value.Length));
            reply.AddRange(value);
        };
        string no = Interlocked.Increment(ref serial).ToString("D6");
        if (approved) add(0x01, Encoding.ASCII.GetBytes("418203" + no));
        add(0x02, request[0x02]);
        add(0x03, Encoding.ASCII.GetBytes("70001234"));
        add(0x05, Encoding.ASCII.GetBytes(no));
        add(0x07, new byte[] { 0x00, (byte)(approved ? 0x00 : 0x51) });
        add(0x08, Encoding.ASCII.GetBytes("603799******4321"));
        add(0x0D, Encoding.ASCII.GetBytes(DateTime.Now.ToString("yyyyMMddHHmmss")));
        if (request.ContainsKey(0x0B)) add(0x0B, request[0x0B]);
        reply.AddRange(Encoding.ASCII.GetBytes("@@@"));
        return reply.ToArray();
    }

    public void Dispose()
    {
        disposed = true;
        close(slave);
    }
}
