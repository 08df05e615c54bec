/*
 * Dialog view model that collects an .xlsx path, either typed or chosen in a save file dialog. It
 * closes with OK only for a valid path, otherwise with Cancel. Close sets DialogResult before
 * raising RequestCloseDialog, so the listener can read the result.
 */
using System;
using System.IO;
using Forooshgah.UIModel;
using System.Windows.Forms;
using Forooshgah.Helper;
using Forooshgah.Service;

namespace Forooshgah.ViewModel.Dialog
{
    /// <summary>
    /// Asks where an Excel export is written. The caller writes the workbook to ExportFileText
    /// once the dialog closes with OK.
    /// </summary>
    public class ExportExcelViewModel : ViewModel, IWindowsDialogViewModel
    {
        string _exportFileText;

        public ExportExcelViewModel()
        {
            BrowseCommand = new FrooshgahRelayCommand(BrowseAction);
            OkCommand = new FrooshgahRelayCommand(OkAction);
            CancelCommand = new FrooshgahRelayCommand(obj => Close(DialogResult.Cancel));
        }

        public string ExportFileText { get => _exportFileText; set => Set(ref _exportFileText, value); }

        public FrooshgahRelayCommand BrowseCommand { get; set; }
        public FrooshgahRelayCommand OkCommand { get; set; }
        public FrooshgahRelayCommand CancelCommand { get; set; }

        void BrowseAction(object obj)
        {
            var dialog = new SaveFileDialog { Filter = "Excel files|*.xlsx", DefaultExt = "xlsx" };
            if (dialog.ShowDialog() == DialogResult.OK)
                ExportFileText = dialog.FileName;
        }

        /// <summary>The path must name an .xlsx file in an existing folder.</summary>
        void OkAction(object obj)
        {
            // Path.GetFullPath resolves a relative path against the current directory. A blank
            // path, or one whose folder part comes back null as for a drive root, leaves folder
            // null.
            var folder = string.IsNullOrWhiteSpace(ExportFileText) ? null : Path.GetDirectoryName(Path.GetFullPath(ExportFileText));
            // For example, D:\out\Report.XLSX passes when D:\out exists, since the extension check
            // ignores case, while report.xls fails.
            if (folder == null || !Directory.Exists(folder) || !string.Equals(Path.GetExtension(ExportFileText), ".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                PersianRadWindow.Error("مسیر فایل اکسل معتبر نیست");
                return;
            }
            Close(DialogResult.OK);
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
