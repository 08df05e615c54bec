/*
 * Describes one grid column by binding path, optional converter and format string. A plain string
 * converts implicitly to a column with that path, no converter and an empty format.
 */
using System.Windows.Data;

namespace Forooshgah.ViewModel.Core.Behaviors
{
  internal struct ColumnData
  {
    public readonly string StringFormat;
    public readonly string Path;
    public readonly IValueConverter Converter;


    public static implicit operator ColumnData(string header)
    {
      return new ColumnData(header, null);
    }

    internal ColumnData(string path,IValueConverter converter = null,string stringFormat="")
    {
      Path = path;
      Converter = converter;
      StringFormat = stringFormat;
    }
  }
}
