/*
 * Builds a ColumnData for the given path whose bound values are shown as strings from the given
 * ResourceManager.
 */
using System.Resources;

namespace Forooshgah.ViewModel.Core.Behaviors
{
  internal static class ColumDataExtensions
  {
    public static ColumnData WithResource(this string self, ResourceManager resourceManager)
    {
      return new ColumnData(self, new ResourceConverter(resourceManager));
    }
  }
}
