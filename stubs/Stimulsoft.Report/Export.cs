// Stand-in for Stimulsoft Reports' PDF export: renders nothing; the exported file is left empty.
using System.IO;

namespace Stimulsoft.Report.Export
{
    public enum StiPdfAutoPrintMode { None, Dialog, Silent }

    public class StiPdfExportSettings
    {
        public StiPdfAutoPrintMode AutoPrintMode { get; set; }
    }

    public class StiPdfExportService
    {
        public void ExportPdf(StiReport report, string fileName)
        {
            File.WriteAllBytes(fileName, new byte[0]);
        }
    }
}
