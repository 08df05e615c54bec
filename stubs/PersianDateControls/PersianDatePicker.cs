// Stand-in for Arash's PersianDateControls (WPF Persian date picker): a plain WPF DatePicker so
// the XAML that names it compiles; it draws no Persian calendar.
using System.Windows.Controls;

namespace Arash.PersianDateControls
{
    public class PersianDatePicker : DatePicker
    {
    }
}
