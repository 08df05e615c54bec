/*
 * A one-way WPF converter that uses the bound value's string form as a resource key and shows the
 * text found for it. Null stays null, and ConvertBack returns DependencyProperty.UnsetValue, so
 * nothing is written back to the source.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Data;

namespace Forooshgah.ViewModel.Core.Behaviors
{
  internal class ResourceConverter : IValueConverter
  {
    private readonly ResourceManager _resourceManager;

    public ResourceConverter(ResourceManager resourceManager)
    {
      _resourceManager = resourceManager;
    }

    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value==null)
        return null;

      return _resourceManager.GetString(value.ToString());
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return DependencyProperty.UnsetValue;
    }
  }
}
