/*
 * Login window code-behind: it builds its XAML layout and then sets the Telerik application theme
 * to Windows8Theme.
 */
using Forooshgah.ElementsController;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;

namespace Forooshgah.View.Login
{
    /// <summary>
    /// Interaction logic for NewLoginWindow.xaml
    /// </summary>
    public partial class NewLoginWindow : Window
    {
        ObservableCollection<Control> _controls;
        IControlManager _controlManager;
        Control _control;

        /// <summary>
        /// The setter stores the value in _control first, then passes it to RegisterControl.
        /// </summary>
        public Control Control
        {
            get
            {
                return _control;
            }
            set
            {
                _control = value;
                RegisterControl(value);
            }
        }

        void RegisterControl(Control control)
        {
        }
        
        static NewLoginWindow()
        {
        }

        public NewLoginWindow()
        {
            InitializeComponent();
            
            // ApplicationTheme is a static StyleManager setting, so the theme applies to Telerik
            // controls across the application, not just this window.
            Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Windows8Theme();
        }
                
    }
}
