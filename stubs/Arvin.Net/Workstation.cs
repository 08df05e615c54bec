// Stand-in for Arvin.Net (SDK of the Radin network scale): a workstation that starts at once on
// the given address and keeps the PLUs sent to it; no scale is reached and no invoice arrives.
using System;
using System.Collections.Generic;
using Arvin.Model;

namespace Arvin.Net
{
    public enum CommandResult { OK, FAILED }

    public enum WorkstationStatus { Disconnected, Ready }

    public static class NetworkSettings
    {
        public static bool IsRunning { get; set; }
    }

    public class Workstation : IDisposable
    {
        public string IP { get; private set; }
        public int Port { get; private set; }
        public bool IsReady { get; private set; }
        public bool ReadingInvoice { get; private set; }
        public List<netPLU> Plus { get; } = new List<netPLU>();

        public event Action<Workstation, netReceiptHeader, IList<netReceiptDetail>, int> InvoiceReceived;
        public event Action<Workstation, WorkstationStatus> WorkstationStatusChanged;

        public CommandResult Start(string ip, int port, bool isServer)
        {
            IP = ip;
            Port = port;
            IsReady = true;
            NetworkSettings.IsRunning = true;
            return CommandResult.OK;
        }

        public void StartReadingInvoice() => ReadingInvoice = true;

        public void StopReadingInvoice() => ReadingInvoice = false;

        public CommandResult SendPLUSingle(netPLU plu)
        {
            Plus.RemoveAll(p => p.memory == plu.memory);
            Plus.Add(plu);
            return CommandResult.OK;
        }

        public void Dispose()
        {
            IsReady = false;
        }
    }
}
