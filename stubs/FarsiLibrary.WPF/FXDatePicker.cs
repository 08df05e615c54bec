// Stand-in for FarsiLibrary.WPF (WPF Persian date picker): a plain WPF DatePicker so the XAML that
// names it compiles; it draws no Persian calendar.
using System.Windows.Controls;

namespace FarsiLibrary.WPF.Controls
{
    public class FXDatePicker : DatePicker
    {
    }
}
