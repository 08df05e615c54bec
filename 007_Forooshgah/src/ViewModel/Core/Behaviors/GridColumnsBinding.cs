/*
 * A behavior that fills a Telerik RadGridView with data columns described by a ColumnData array,
 * titling each column from a ResourceManager. Attaching the behavior and changing either
 * dependency property all call the same setup routine. That routine builds nothing until the grid,
 * the Columns array and the ResourceManager are all present, so the two properties may be set in
 * any order.
 */
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Forooshgah.ViewModel.Core.Behaviors
{
  internal class GridColumnsBinding : Behavior<RadGridView>
  {
    public static readonly DependencyProperty ColumnsProperty =
      DependencyProperty.Register(
        "Columns",
        typeof(ColumnData[]),
        typeof(GridColumnsBinding),
        new PropertyMetadata(
          (d, e) => ((GridColumnsBinding)d).SetUpColumns()));


    public static readonly DependencyProperty ResourceManagerProperty =
      DependencyProperty.Register(
        nameof(ResourceManager),
        typeof(ResourceManager),
        typeof(GridColumnsBinding),
        new PropertyMetadata(
          (d, e) => ((GridColumnsBinding)d).SetUpColumns()));


    public ColumnData[] Columns
    {
      get { return (ColumnData[])GetValue(ColumnsProperty); }
      set { SetValue(ColumnsProperty, value); }
    }

    public ResourceManager ResourceManager
    {
      get { return (ResourceManager)GetValue(ResourceManagerProperty); }
      set { SetValue(ResourceManagerProperty, value); }
    }

    protected override void OnAttached()
    {
      base.OnAttached();
      SetUpColumns();
    }

    /// <summary>
    /// Runs when the behavior is attached and from the property-change callbacks; before it is
    /// attached there is no grid yet. Once columns exist, later runs only resize them and never
    /// rebuild them from Columns.
    /// </summary>
    private void SetUpColumns()
    {
      var grid = AssociatedObject;
      if (grid == null)
        return;

      var columns = grid.Columns;
      if (columns.Count>0)
      {
        // Splits the grid's current ActualWidth evenly: 900 pixels over 3 columns gives 300 each.
        // Before layout, ActualWidth is 0, so every column gets width 0.
        var width = grid.ActualWidth /(columns.Count);
        foreach (GridViewColumn gridViewColumn in columns)
        {
          gridViewColumn.Width = new GridViewLength(width);
        }
      }
      else
      {
        var columnDatas = Columns;
        if (columnDatas == null)
          return;

        var resourceManager = ResourceManager;
        if (resourceManager == null)
          return;

        var width = grid.ActualWidth / columnDatas.Length;
        // The header's resource key is the path with dots turned into underscores, so path
        // Customer.Name looks up Customer_Name. A missing key gives a null header.
        foreach (var gridViewColumn in columnDatas)
          columns.Add(new GridViewDataColumn
          {
            Width = new GridViewLength(width),
            Header = resourceManager.GetString(gridViewColumn.Path.Replace('.', '_')),
            DataMemberBinding = new Binding(gridViewColumn.Path)
            {
              Converter = gridViewColumn.Converter,
              StringFormat = gridViewColumn.StringFormat
            }
          });
      }
    }
  }
}
