/*
 * WPF user control whose code-behind only runs InitializeComponent; everything it shows is
 * declared in the matching XAML.
 */
using System.Windows.Controls;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for JashnvarehListControl.xaml
    /// </summary>
    public partial class JashnvarehListControl : UserControl
    {
        public JashnvarehListControl()
        {
            InitializeComponent();
        }
    }
}
