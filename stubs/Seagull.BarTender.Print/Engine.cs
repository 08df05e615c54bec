// Stand-in for Seagull BarTender's print SDK (label format documents printed by the BarTender
// engine): opens a format file and keeps its print setup; printing sends nothing to a printer.
// The formats opened and how often each was printed are kept, so a test can read them back.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Seagull.BarTender.Print
{
    public enum SaveOptions { DoNotSaveChanges, SaveChanges }

    public enum Result { Success, Timeout, Failure }

    public class PrintEngineException : System.Exception
    {
    }

    public class Engine
    {
        public Engine(bool start)
        {
            IsAlive = start;
        }

        public bool IsAlive { get; private set; }
        public Documents Documents { get; } = new Documents();

        public void Stop(SaveOptions options)
        {
            IsAlive = false;
        }
    }

    public class Documents
    {
        public static List<LabelFormatDocument> Opened { get; } = new List<LabelFormatDocument>();

        public LabelFormatDocument Open(string fileName)
        {
            if (!File.Exists(fileName))
                throw new System.Runtime.InteropServices.COMException("File not found: " + fileName);
            var document = new LabelFormatDocument(fileName);
            Opened.Add(document);
            return document;
        }
    }

    public class LabelFormatDocument
    {
        internal LabelFormatDocument(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
        public PrintSetup PrintSetup { get; } = new PrintSetup();
        public int Printed { get; private set; }

        public Result Print(string printJobName, int waitForCompletionTimeout, out Messages messages)
        {
            Printed++;
            messages = new Messages();
            return Result.Success;
        }

        public void Close(SaveOptions options)
        {
        }
    }

    public class PrintSetup
    {
        public bool SupportsIdenticalCopies => true;
        public bool SupportsSerializedLabels => true;
        public int IdenticalCopiesOfLabel { get; set; } = 1;
        public int NumberOfSerializedLabels { get; set; } = 1;
        public string PrinterName { get; set; }
    }

    public class Message
    {
        public string Text { get; set; }
    }

    public class Messages : IEnumerable<Message>
    {
        private readonly List<Message> items = new List<Message>();

        public IEnumerator<Message> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Printer
    {
        public string PrinterName { get; set; }
    }

    public class Printers : IEnumerable<Printer>
    {
        public IEnumerator<Printer> GetEnumerator() =>
            System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>()
                .Select(name => new Printer { PrinterName = name }).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
