/*
 * Base of settings objects that validate on each real property change and report per-property
 * errors through IDataErrorInfo for binding.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Mercury.Framework
{
    /// <summary>
    /// Base of the settings classes. Each [EntityPropertyInfo] property is stored by the settings
    /// store (SessionHandler.Session.GetSettings/GetUserSettings/SaveUserSettings).
    /// </summary>
    public abstract class Parameters : INotifyPropertyChanged, IDataErrorInfo
    {
        readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsValid => _errors.Count == 0;

        protected void OnPropertyChanged(string name, object oldValue, object newValue)
        {
            // Equal old and new values skip both validation and notification. Otherwise
            // CustomValidate runs first, so the errors are already current when bindings re-read
            // them after the event.
            if (Equals(oldValue, newValue)) return;
            CustomValidate();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public virtual void CustomValidate() { }

        /// <summary>
        /// Errors are not cleared before CustomValidate runs, so an override must remove its own
        /// entries by setting them to empty.
        /// </summary>
        public void Validate() => CustomValidate();

        /// <summary>Tells the user why the settings were not saved.</summary>
        public void SaveError() => System.Windows.MessageBox.Show(Error);

        public void SetPropertyError(string property, string error)
        {
            if (string.IsNullOrEmpty(error)) _errors.Remove(property);
            else _errors[property] = error;
        }

        public string Error => string.Join("\n", _errors.Values);
        public string this[string columnName] => _errors.TryGetValue(columnName, out var e) ? e : null;
    }
}
