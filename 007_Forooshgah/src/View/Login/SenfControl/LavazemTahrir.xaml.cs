/*
 * Code-behind for the LavazemTahrir user control; its constructor only builds the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Forooshgah.View.Login.SenfControl
{
    /// <summary>
    /// Interaction logic for LavazemTahrir.xaml
    /// </summary>
    public partial class LavazemTahrir : UserControl
    {
        public LavazemTahrir()
        {
            InitializeComponent();
        }
    }
}
