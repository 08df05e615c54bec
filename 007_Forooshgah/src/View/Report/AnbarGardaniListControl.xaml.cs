/*
 * Code-behind for a list view whose constructor only loads its XAML markup through
 * InitializeComponent; it adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    /// <summary>
    /// Interaction logic for AnbarGardaniListControl.xaml
    /// </summary>
    public partial class AnbarGardaniListControl : UserControl
    {
        public AnbarGardaniListControl()
        {
            InitializeComponent();
        }
    }
}
