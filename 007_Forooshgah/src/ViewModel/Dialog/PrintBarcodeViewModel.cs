using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Forooshgah.Service;
using Forooshgah.UIModel;

namespace Forooshgah.ViewModel.Dialog
{
    /// <summary>
    /// Label print dialog of goods: the BarTender format (opened in the background when chosen),
    /// the printer and the number of copies.
    /// </summary>
    public class PrintBarcodeViewModel : ViewModel, IWindowsDialogViewModel
    {
        readonly PrintBarcodeService _service;
        readonly List<Kala> _kalaha;

        public PrintBarcodeViewModel(PrintBarcodeService service, List<Kala> kalaha)
        {
            _service = service;
            _kalaha = kalaha;
            FormatList = service.LoadFormats();
            PrinterList = service.GetPrinters();
            PrintCommand = new FrooshgahRelayCommand(obj => Print());
        }

        public List<string> FormatList { get; }
        public List<string> PrinterList { get; }

        string _selectedFormat;
        public string SelectedFormat
        {
            get => _selectedFormat;
            set
            {
                if (Set(ref _selectedFormat, value))
                    _service.SelectFormat(value);
            }
        }

        string _selectedPrinter;
        public string SelectedPrinter { get => _selectedPrinter; set => Set(ref _selectedPrinter, value); }

        int _copies = 1;
        public int Copies { get => _copies; set => Set(ref _copies, value); }

        public FrooshgahRelayCommand PrintCommand { get; set; }

        /// <summary>Prints a label of each good with the chosen format on the chosen printer.</summary>
        public void Print()
        {
            _service.Print(_kalaha, SelectedPrinter, Copies);
            DialogResult = DialogResult.OK;
            RequestCloseDialog?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RequestCloseDialog;
        public DialogResult DialogResult { get; private set; }
    }
}
