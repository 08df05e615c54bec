/*
 * Turns a double-click on any grid row into a "Select" command on the control's view model,
 * passing that row's data item as the argument.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Forooshgah.ViewModel;
using Telerik.Windows.Controls.GridView;

namespace Forooshgah.View.BaseTable
{
    /// <summary>
    ///     Interaction logic for KalaListControl.xaml
    /// </summary>
    public partial class KalaListControl : UserControl
    {
        public KalaListControl()
        {
            InitializeComponent();
        }

        private void GridViewDataControl_OnRowLoaded(object sender, RowLoadedEventArgs e)
        {
            var row = e.Row as GridViewRow;
            if (row == null) return;
            // Detaching before attaching means a row that raises RowLoaded more than once still
            // ends up with exactly one double-click handler.
            row.MouseDoubleClick -= Row_OnMouseDoubleClick;
            row.MouseDoubleClick += Row_OnMouseDoubleClick;
        }

        /// <summary>
        /// When DataContext is not a ViewModel the double-click does nothing.
        /// </summary>
        private void Row_OnMouseDoubleClick(object s, MouseButtonEventArgs e)
        {
            (DataContext as ViewModel.ViewModel)?.Execute("Select", ((GridViewRow) s).DataContext);
        }
    }
}
