// Purchases an amount on one bank's card terminal through the PosManager façade and prints the
// response. The LAN terminals are looked for at the address given (default 127.0.0.1); Bank Sepah's
// serial terminal is a pseudo-terminal stand-in opened here.
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using PosManager;

class Program
{
    /// <summary>
    /// Exit codes: 2 when fewer than two arguments are given, 1 when setting up or starting the
    /// purchase throws or no response arrives within 70 s, and 0 once a response has been printed.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: mono PosManagerExample.exe <" + string.Join("|", Enum.GetNames(typeof(PosType))) + "> <amount> [terminal address]");
            return 2;
        }
        // The bank name is matched case-insensitively, so "bankmellat" also works. An unknown name
        // throws here, before the try below, so that catch does not handle it.
        var bank = (PosType)Enum.Parse(typeof(PosType), args[0], true);
        // Invariant culture makes '.' the decimal point on any machine, so "12500.5" parses as
        // 12500.5.
        decimal amount = decimal.Parse(args[1], CultureInfo.InvariantCulture);
        // The text form goes to the setups that take a string address; the parsed IPAddress goes
        // to those that take one.
        string ip = args.Length > 2 ? args[2] : "127.0.0.1";
        IPAddress address = IPAddress.Parse(ip);

        var manager = new PosManager.PosManager();
        // Main blocks on this event below until the handler sets it, which keeps the process alive
        // until a response has been printed.
        var answered = new ManualResetEvent(false);
        manager.ResponseEvent += (type, r) =>
        {
            Console.WriteLine("{0}: Success={1} Amount={2} Card={3} Date={4} Reference={5} Tracking={6} Terminal={7} ErrorCode={8} Error={9}",
                type, r.Success, r.Amount, r.CardNumber, r.DateTime, r.ReferenseNumber, r.TrackingNumber, r.TerminalNumber, r.ErrorCode, r.ErrorDescription);
            // Set comes after the print, so the line is written before Main can return 0.
            answered.Set();
        };
        try
        {
            // Ports and timeouts differ per bank and are passed as each setup expects; Sepah is
            // set up on the serial port name instead of the address.
            switch (bank)
            {
                case PosType.BankMellat: manager.SetupBankMellatPos(address, 1024, 60000); break;
                case PosType.BankMelli: manager.SetupBankMelliPos(address, 1024, 60000); break;
                case PosType.BankAyandeh: manager.SetupBankAyandehPos(address, 1024, 60); break;
                case PosType.BankSaman: manager.SetupBankSamanPos(address, 1197, 60); break;
                case PosType.BankShahr: manager.SetupBankShahrPos(address, 60); break;
                case PosType.BankSepah: manager.SetupBankSepahPos(new SerialTerminal().PortName, "115200", 60); break;
                case PosType.BankParsian: manager.SetupBankParsianPos(8888, ip); break;
                case PosType.BankEghtesadNovin: manager.SetupBankEghtesadNovinPos(8888, ip); break;
                case PosType.BankPasargad: manager.SetupBankPasargadPos(8888, ip); break;
                case PosType.BankSaderat: manager.SetupBankSaderatPos(8888, ip); break;
                case PosType.BankKeshavarzi: manager.SetupBankKeshavarziPos(17000, ip); break;
                case PosType.IranKish: manager.SetupIranKishPos("", "", "", "COM1", 60); break;
                case PosType.SepehrPos: manager.SetupSepehrPos(address, 1024); break;
            }
            // The outcome is read only through ResponseEvent; nothing is taken from this call's
            // return.
            manager.PurchaseAsync(bank, amount);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
            return 1;
        }
        // 70000 ms is 70 s, which is longer than the 60 s or 60000 timeouts given to most setups.
        // A response that arrives after this wait is not waited for.
        if (!answered.WaitOne(70000))
        {
            Console.WriteLine("no response");
            return 1;
        }
        return 0;
    }
}
