using System.Windows.Controls;

namespace Forooshgah.View.User
{
    /// <summary>
    /// The change password screen: ChangePasswordViewModel reads its three password boxes by name.
    /// </summary>
    public partial class ChangePasswordControl : UserControl
    {
        public ChangePasswordControl()
        {
            InitializeComponent();
        }
    }
}
