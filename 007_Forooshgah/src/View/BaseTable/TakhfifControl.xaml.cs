/*
 * WPF user control whose code-behind only loads its XAML content; it declares no event handlers,
 * fields or other members.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for TakhfifControl.xaml
    /// </summary>
    public partial class TakhfifControl : UserControl
    {
        public TakhfifControl()
        {
            InitializeComponent();
        }
    }
}
