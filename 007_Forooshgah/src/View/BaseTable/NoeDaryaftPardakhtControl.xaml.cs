/*
 * Code-behind that only calls InitializeComponent to build the control's XAML content; it adds no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for NoeDaryaftPardakhtControl.xaml
    /// </summary>
    public partial class NoeDaryaftPardakhtControl : UserControl
    {
        public NoeDaryaftPardakhtControl()
        {
            InitializeComponent();
        }
    }
}
