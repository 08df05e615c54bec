/*
 * WPF user control code-behind that only builds its XAML layout in the constructor and holds no
 * state.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht.ChekManagement
{
    /// <summary>
    /// Interaction logic for EsterdadControl.xaml
    /// </summary>
    public partial class EsterdadControl : UserControl
    {
        public EsterdadControl()
        {
            InitializeComponent();
        }
    }
}
