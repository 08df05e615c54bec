using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Commons.Foundation
{
    public static class PropertyChangedExtensions
    {
        /// <summary>
        /// Calls changed with the object and the property's value before the change each time the
        /// property is reported changed; getValue reads the current value.
        /// </summary>
        public static void SubscribePropertyChanged<T, TProperty>(this T obj, Expression<Func<T, TProperty>> property, Func<TProperty> getValue, Action<T, TProperty> changed)
            where T : INotifyPropertyChanged
        {
            var name = property.GetPropertyName();
            var oldValue = getValue();
            obj.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != name)
                    return;
                changed(obj, oldValue);
                oldValue = getValue();
            };
        }
    }
}
