/*
 * Shapes the columns of a Telerik RadGridView as it generates them. The AutoGeneratingColumn
 * handler names each column after its header text and hides KalaId. It gives KalaOnvan and
 * MojoodiAvalieh Persian headers and makes them read-only. Each TurnN column gets a numbered
 * header and is made editable, and the TurnN-1 column before it is locked. When columns are
 * generated in order, only the newest Turn column stays editable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Forooshgah.View.Report
{
    public partial class AnbarGardaniControl : UserControl
    {
        public AnbarGardaniControl()
        {
            InitializeComponent();
        }

        private void AnbarGardaniGrid_AutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
        {
            // The header is copied into Name so that the switch and the Turn lookup below can
            // match on it.
            if (e.Column.Header != null)
                e.Column.Name = e.Column.Header.ToString();
            switch (e.Column.Name)
            {
                case "KalaId":
                    e.Column.IsVisible = false;
                    break;
                case "KalaOnvan":
                    e.Column.Header = "کالا";
                    e.Column.IsReadOnly = true;
                    break;
                case "MojoodiAvalieh":
                    e.Column.Header = "موجودی اولیه";
                    e.Column.IsReadOnly = true;
                    break;
                default:
                    break;
            }
            if (e.Column.Name.StartsWith("Turn"))
            {
                // Example: Turn3 parses to 3, gets the header "شمارش 3", and Turn2 is looked up
                // next. If the text after Turn is not a number, int.Parse throws.
                int rowcount = int.Parse(e.Column.Name.Replace("Turn", ""));
                e.Column.Header = "شمارش " + rowcount.ToString();
                e.Column.IsReadOnly = false;
                var colpre = ((RadGridView)sender).Columns["Turn" + (rowcount - 1).ToString()];
                // For Turn1 the lookup is Turn0; the null check skips locking when no earlier
                // column exists.
                if (colpre != null) colpre.IsReadOnly = true;
            }
        }
    }
}
