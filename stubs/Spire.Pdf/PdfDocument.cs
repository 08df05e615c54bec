// Stand-in for Spire.Pdf (PDF loading and printing): keeps the loaded file and the page
// settings; its print document cancels every job, so nothing is rendered or sent to a printer.
using System.Drawing;
using System.Drawing.Printing;
using System.IO;

namespace Spire.Pdf
{
    public enum PdfPageOrientation { Portrait, Landscape }

    public enum PdfPrintPageScaling { ActualSize, FitSize, ShrinkOversized }

    public class PdfPageSize
    {
    }

    public class PdfPageSettings
    {
        public PdfPageSettings(PdfPageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PdfPageOrientation Orientation { get; }
        public SizeF Size { get; set; }
    }

    public class PdfDocument
    {
        public byte[] Data { get; private set; }
        public PdfPageSettings PageSettings { get; set; }
        public PdfPrintPageScaling PageScaling { get; set; }
        public PrintDocument PrintDocument { get; } = new NothingPrinted();

        public void LoadFromFile(string fileName)
        {
            Data = File.ReadAllBytes(fileName);
        }

        private class NothingPrinted : PrintDocument
        {
            protected override void OnBeginPrint(PrintEventArgs e)
            {
                e.Cancel = true;
            }
        }
    }
}
