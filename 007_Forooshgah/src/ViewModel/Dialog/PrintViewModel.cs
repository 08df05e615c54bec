/*
 * Print dialog state for a StiReport. It lists the installed printers, holds the chosen printer
 * and copy count, and on Print sends the main report, then optionally Report2 and a copy for a
 * third printer, before closing with OK. The short constructor covers plain reports with no
 * document id, no third printer and no second report.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Forooshgah.Service;
using Forooshgah.UIModel;
using Stimulsoft.Report;

namespace Forooshgah.ViewModel.Dialog
{
    /// <summary>
    /// Print dialog of a prepared report: the printer and the number of copies, then print or
    /// preview. An invoice may also go to its second printer (report2) and third printer.
    /// </summary>
    public class PrintViewModel : ViewModel, IWindowsDialogViewModel
    {
        readonly string _secondPrinter;
        readonly string _thirdPrinter;
        readonly PrintSettings _printSettings;

        public PrintViewModel(StiReport report, string printer, short count, PrintSettings printSettings = null, string secondPrinter = null)
            : this(0, report, printer, count, printSettings, secondPrinter, null, null)
        {
        }

        public PrintViewModel(int sanadId, StiReport report, string printer, short count, PrintSettings printSettings, string secondPrinter, string thirdPrinter, StiReport report2)
        {
            SanadId = sanadId;
            Report = report;
            Report2 = report2;
            _printSettings = printSettings;
            _secondPrinter = secondPrinter;
            _thirdPrinter = thirdPrinter;
            PrinterList = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            // An empty printer name falls back to the name a new PrinterSettings reports, which is
            // the system default printer.
            SelectedPrinter = string.IsNullOrEmpty(printer) ? new PrinterSettings().PrinterName : printer;
            // A count of zero or less, such as 0 from the settings, becomes one copy.
            Copies = count > 0 ? count : (short)1;
            PrintCommand = new FrooshgahRelayCommand(obj => Print());
            // Preview opens the main report in the WPF viewer, owned by the main window, or
            // unowned when no application is running.
            PreviewCommand = new FrooshgahRelayCommand(obj => Report.ShowWithWpf(System.Windows.Application.Current?.MainWindow));
            CloseCommand = new FrooshgahRelayCommand(obj => Close(DialogResult.Cancel));
        }

        public int SanadId { get; }
        public StiReport Report { get; }
        public StiReport Report2 { get; }
        public List<string> PrinterList { get; }

        string _selectedPrinter;
        public string SelectedPrinter { get => _selectedPrinter; set => Set(ref _selectedPrinter, value); }

        short _copies;
        public short Copies { get => _copies; set => Set(ref _copies, value); }

        public FrooshgahRelayCommand PrintCommand { get; set; }
        public FrooshgahRelayCommand PreviewCommand { get; set; }
        public FrooshgahRelayCommand CloseCommand { get; set; }

        /// <summary>Renders the report if it is not yet and sends it to the chosen printer.</summary>
        public void Print()
        {
            PrintTo(Report, SelectedPrinter, Copies);
            // The second report prints when it exists and a second printer is named; without
            // PrintSettings, the enabled flag counts as true.
            if (Report2 != null && !string.IsNullOrEmpty(_secondPrinter) && (_printSettings?.SecondPrinterEnabled ?? true))
                PrintTo(Report2, _secondPrinter, 1);
            // The third printer gets the main Report, not Report2, always as a single copy.
            if (!string.IsNullOrEmpty(_thirdPrinter))
                PrintTo(Report, _thirdPrinter, 1);
            Close(DialogResult.OK);
        }

        /// <summary>
        /// Printer and copies are written onto the report's own PrinterSettings, so a report
        /// printed twice keeps the settings of its last print, here the third printer's.
        /// </summary>
        static void PrintTo(StiReport report, string printer, short copies)
        {
            if (!report.IsRendered)
                report.Render(false);
            report.PrinterSettings.PrinterName = printer;
            report.PrinterSettings.Copies = copies;
            report.PrinterSettings.PrintDialogResult = DialogResult.OK;
            report.Print(false);
        }

        void Close(DialogResult result)
        {
            DialogResult = result;
            RequestCloseDialog?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
    }
}
