// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): RadWindow as a WPF Window with a header, a close switch, a Closed event carrying the dialog result, and Alert/Confirm message boxes.
using System;
using System.Windows;

namespace Telerik.Windows.Controls
{
    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    public class DialogParameters
    {
        public object Header { get; set; }
        public object Content { get; set; }
        public EventHandler<WindowClosedEventArgs> Closed { get; set; }
    }

    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(RadWindow),
                new PropertyMetadata((d, e) => ((Window)d).Title = e.NewValue?.ToString()));
        /// <summary>
        /// CanClose is only stored in this stub and never stops the window from closing, whereas in
        /// Telerik false hides the window's close button.
        /// </summary>
        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register("CanClose", typeof(bool), typeof(RadWindow), new PropertyMetadata(true));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        public new event EventHandler<WindowClosedEventArgs> Closed;

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Closed?.Invoke(this, new WindowClosedEventArgs { DialogResult = DialogResult });
        }

        public static void Alert(DialogParameters parameters)
        {
            MessageBox.Show(parameters.Content?.ToString(), parameters.Header?.ToString());
            parameters.Closed?.Invoke(null, new WindowClosedEventArgs { DialogResult = true });
        }

        public static void Confirm(DialogParameters parameters)
        {
            var ok = MessageBox.Show(parameters.Content?.ToString(), parameters.Header?.ToString(), MessageBoxButton.OKCancel) == MessageBoxResult.OK;
            parameters.Closed?.Invoke(null, new WindowClosedEventArgs { DialogResult = ok });
        }
    }
}
