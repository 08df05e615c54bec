/*
 * Declares one event carrying RequestCloseDialogEventArgs, which asks a dialog to close.
 */
using System;

namespace Forooshgah.View.Dialog
{
    public interface IDialogResultVMHelper
    {
        event EventHandler<RequestCloseDialogEventArgs> RequestCloseDialog;
    }
}
