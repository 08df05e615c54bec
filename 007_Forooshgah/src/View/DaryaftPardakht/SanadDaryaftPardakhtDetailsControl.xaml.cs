/*
 * WPF user control code-behind with no logic beyond the constructor, which builds the control's
 * tree from its XAML.
 */
using System.Windows.Controls;

namespace Forooshgah.View.DaryaftPardakht
{
    /// <summary>
    /// Interaction logic for SanadDaryaftPardakhtDetailsControl.xaml
    /// </summary>
    public partial class SanadDaryaftPardakhtDetailsControl : UserControl
    {
        public SanadDaryaftPardakhtDetailsControl()
        {
            InitializeComponent();
        }
    }
}
