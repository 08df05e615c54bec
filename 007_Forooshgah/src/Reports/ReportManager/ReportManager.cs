/*
 * An abstract base for report classes: each subclass builds a rendered StiReport in
 * SetPrintParameter and outputs it in Print. ReportPrinter and ReportCount are shared state that
 * subclasses fill from the user's PrintSettings. PrintAsPdf sends a rendered report to a printer
 * by exporting it to a temporary PDF file and printing that file with Spire.Pdf at a fixed custom
 * page size.
 */
using Forooshgah.Helper;
using Spire.Pdf;
using Stimulsoft.Report;
using System;
using System.IO;
using System.Linq;
using System.Printing;
using PdfPageOrientation = Spire.Pdf.PdfPageOrientation;
using PdfPageSize = Spire.Pdf.PdfPageSize;
using Size = System.Drawing.Size;

namespace Forooshgah.Reports.ReportManager
{
    public abstract class ReportManager
    {

        private string reportPrinter;
        private short reportCount;

        public abstract void Print(StiReport report);

        public abstract StiReport SetPrintParameter(string reportName);

        public string ReportPrinter
        {
            get { return reportPrinter; }
            set { reportPrinter = value; }
        }

        public short ReportCount
        {
            get { return reportCount; }
            set { reportCount = value; }
        }

        /// <summary>
        /// An empty ReportPrinter makes the method ask the user with a Windows Forms print dialog,
        /// and cancelling it ends the method with nothing printed. Otherwise the stored printer
        /// name and copy count are used.
        /// </summary>
        public void PrintAsPdf(StiReport stiReport)
        {
            System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();

            if (string.IsNullOrEmpty(ReportPrinter))
            {
                var dlg = new System.Windows.Forms.PrintDialog();

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    printerSettings = dlg.PrinterSettings;
                }
                else
                {
                    return;
                }
            }
            else
            {
                printerSettings.PrinterName = ReportPrinter;
                // ReportCount is applied only when a printer name is stored. On the dialog path,
                // the copy count comes from the dialog's own settings.
                printerSettings.Copies = ReportCount;
            }

            // The chosen name must exactly match an entry in InstalledPrinters, since
            // List.Contains compares strings exactly. Otherwise the user sees an error and nothing
            // is printed.
            if (!System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>().ToList()
                .Contains(printerSettings.PrinterName))
            {
                PersianRadWindow.Error("پرینتر انتخاب شده یافت نشد");

                return;
            }

            Stimulsoft.Report.Export.StiPdfExportSettings pdfExportSettings = new Stimulsoft.Report.Export.StiPdfExportSettings();
            pdfExportSettings.AutoPrintMode = Stimulsoft.Report.Export.StiPdfAutoPrintMode.Silent;
            Stimulsoft.Report.Export.StiPdfExportService pdfExportService = new Stimulsoft.Report.Export.StiPdfExportService();
            var stream = new MemoryStream();

            // GetTempFileName creates an empty file with a unique name, which ExportPdf then fills
            // with the PDF.
            string fileName = Path.GetTempFileName();


             pdfExportService.ExportPdf(stiReport, fileName);

            var customPageSetting =new  PdfPageSettings(PdfPageOrientation.Portrait);

            // PDF units are 1/72 inch, so each value is multiplied by 72, giving a page of 226.8
            // by 841.68 points.
            customPageSetting.Size = new System.Drawing.SizeF(3.15f * 72f, 11.69f * 72f);



            PdfDocument pdf = new PdfDocument();

              pdf.LoadFromFile(fileName);

            pdf.PageSettings = customPageSetting;

          
            // ShrinkOversized scales down only pages larger than the printable area. Smaller pages
            // print at their own size.
            pdf.PageScaling = PdfPrintPageScaling.ShrinkOversized;
          
            pdf.PrintDocument.PrinterSettings = printerSettings;
         
            pdf.PrintDocument.Print();
            // The temporary PDF is removed only after the print call returns.
            File.Delete(fileName);

        }


    }
}
