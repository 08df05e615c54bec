/*
 * WPF user control whose layout is defined in its XAML markup, which the constructor loads.
 */
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    /// Interaction logic for MeghdarVijegiControl.xaml
    /// </summary>
    public partial class MeghdarVijegiControl : UserControl
    {
        public MeghdarVijegiControl()
        {
            // Builds the XAML-defined content; named elements are unavailable until this runs.
            InitializeComponent();
        }
        private void UserControl_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {

        }
    }
}
