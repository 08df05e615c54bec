using System.Linq;
using System.Reflection;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using Mercury.Framework;

namespace Forooshgah.ViewModel
{
    /// <summary>
    /// Base of every screen's view model. The main window asks HasPermission before opening it,
    /// calls Loading when it is shown, SelectingTab when its tab is selected again, Closing before
    /// its tab closes (false keeps it open) and Disposing once it is gone.
    /// </summary>
    public abstract class ViewModel : ViewModelBase
    {
        public virtual bool HasPermission => true;

        /// <summary>Whether the user may edit on this screen (documents open read-only otherwise).</summary>
        public virtual bool CanEdit => true;

        /// <summary>The view showing this view model; views set it when their DataContext changes.
        /// Typed object so that view models load where WPF is missing (tests under Mono).</summary>
        public object View { get; set; }

        public virtual void Loading() { }

        public virtual void SelectingTab() { }

        public virtual bool Closing() => true;

        public virtual void Disposing() { }

        /// <summary>Tells the view model the id of the tab it is shown in.</summary>
        public virtual int CurrentTabId(int id) => id;

        /// <summary>
        /// Runs the public method of this name (an action named in the view); a method with one
        /// parameter gets the parameter. False when there is no such method.
        /// </summary>
        public bool Execute(string name, object parameter)
        {
            var method = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                .OrderByDescending(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (method == null)
                return false;
            Invoke(method, parameter);
            return true;
        }

        /// <summary>
        /// Runs the method marked with [KeyMapping] for the pressed key and modifiers. False when
        /// no method claims the key.
        /// </summary>
        public bool KeyPressed(KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var modifiers = Keyboard.Modifiers;
            var method = GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.GetCustomAttributes<KeyMappingAttribute>().Any(a => a.Key == key && a.Modifiers == modifiers));
            if (method == null)
                return false;
            Invoke(method, null);
            e.Handled = true;
            return true;
        }

        void Invoke(MethodInfo method, object parameter)
        {
            var parameters = method.GetParameters();
            method.Invoke(this, parameters.Length == 0 ? null : new[] { parameter });
        }
    }
}
