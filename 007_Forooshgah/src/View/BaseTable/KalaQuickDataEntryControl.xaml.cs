/*
 * WPF user control code-behind whose constructor only builds the XAML-declared content, with no
 * handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for KalaQuickDataEntryControl.xaml
    /// </summary>
    public partial class KalaQuickDataEntryControl : UserControl
    {
        public KalaQuickDataEntryControl()
        {
            InitializeComponent();
        }
    }
}
