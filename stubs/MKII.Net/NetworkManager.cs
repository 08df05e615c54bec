// Stand-in for MKII.Net (SDK of the Radin MKII network scale): keeps the workstations added by
// address and the PLUs sent to them; no scale is reached, and an invoice arrives only when a test
// raises one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MKII.Net
{
    public enum CommandResult { OK, ALREADY_ACTIVE, FAILED }

    public static class NetworkManager
    {
        private static readonly List<Workstation> workstations = new List<Workstation>();
        private static int timeout;

        public static void Init(int timeoutMs)
        {
            timeout = timeoutMs;
        }

        public static CommandResult AddWorkstation(string ip, int port, ref Workstation ws)
        {
            var existing = workstations.FirstOrDefault(w => w.IP == ip && w.Port == port);
            if (existing != null)
            {
                ws = existing;
                return CommandResult.ALREADY_ACTIVE;
            }
            ws = new Workstation { IP = ip, Port = port };
            workstations.Add(ws);
            return CommandResult.OK;
        }

        public static Workstation GetScaleByIndex(int index) => workstations[index];
    }

    public class Workstation
    {
        public string IP { get; internal set; }
        public int Port { get; internal set; }
        public List<Plu> Plus { get; } = new List<Plu>();

        public event Action<Workstation, byte> StatusChanged;
        public event Action<Workstation, InvoiceHeader, IList<InvoiceDetail>> InvoiceReceived;
        public event Action<Workstation, int> SendingPluProgressChanged;

        public CommandResult SendPluSingle(Plu plu)
        {
            Plus.RemoveAll(p => p.Memory == plu.Memory);
            Plus.Add(plu);
            return CommandResult.OK;
        }

        /// <summary>Raises InvoiceReceived as the scale does when it sends a receipt.</summary>
        public void RaiseInvoice(params InvoiceDetail[] details) =>
            InvoiceReceived?.Invoke(this, new InvoiceHeader(), details);
    }

    public class Plu
    {
        public int Id { get; set; }
        public int Memory { get; set; }
        public string Name { get; set; }
        public int UnitPrice { get; set; }
        public byte Unit { get; set; }
    }

    public class InvoiceHeader
    {
    }

    public class InvoiceDetail
    {
        public int PluId { get; set; }
        public decimal Amount { get; set; }
    }
}
