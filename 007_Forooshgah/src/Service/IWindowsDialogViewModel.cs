/*
 * An internal contract made of a close-request event and a WinForms DialogResult to read
 * afterwards.
 */
using System;
using System.Windows.Forms;

namespace Forooshgah.Service
{
    internal interface IWindowsDialogViewModel
    {
        event EventHandler RequestCloseDialog;
        DialogResult DialogResult { get; }
    }
}
