/*
 * Code-behind whose constructor only loads the control's XAML content; it defines no handlers or
 * state of its own.
 */
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for HesabMoeinListControl.xaml
    /// </summary>
    public partial class HesabMoeinListControl : UserControl
    {
        public HesabMoeinListControl()
        {
            InitializeComponent();
        }
    }
}
