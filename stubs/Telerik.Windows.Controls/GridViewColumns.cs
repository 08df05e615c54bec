// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): grid columns, their collection, widths and the grid's event arguments.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    public enum SortingState { Ascending, Descending, None }

    /// <summary>
    /// Telerik also has the SizeToCells and SizeToHeader units. They are absent here, so such width
    /// text goes to double.Parse in the converter and throws a FormatException.
    /// </summary>
    public enum GridViewLengthUnitType { Pixel, Auto, Star }

    /// <summary>A column width: pixels, Auto or a star share; ToString gives the number for pixels.</summary>
    [TypeConverter(typeof(GridViewLengthConverter))]
    public struct GridViewLength
    {
        public GridViewLength(double value) : this(value, GridViewLengthUnitType.Pixel) { }

        public GridViewLength(double value, GridViewLengthUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }
        public GridViewLengthUnitType UnitType { get; }

        public static implicit operator GridViewLength(double value) => new GridViewLength(value);

        public override string ToString() =>
            UnitType == GridViewLengthUnitType.Auto ? "Auto"
            : UnitType == GridViewLengthUnitType.Star ? Value.ToString(CultureInfo.InvariantCulture) + "*"
            : Value.ToString(CultureInfo.InvariantCulture);
    }

    public class GridViewLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = ((string)value).Trim();
            if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
                return new GridViewLength(1, GridViewLengthUnitType.Auto);
            if (text.EndsWith("*"))
                return new GridViewLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridViewLengthUnitType.Star);
            return new GridViewLength(double.Parse(text, CultureInfo.InvariantCulture));
        }
    }

    public class GridViewColumn : FrameworkContentElement, INotifyPropertyChanged
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(GridViewColumn));
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(GridViewLength), typeof(GridViewColumn),
                new PropertyMetadata(new GridViewLength(1, GridViewLengthUnitType.Auto)));
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewColumn));

        GridViewDataControl _dataControl;
        string _uniqueName;

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public GridViewLength Width
        {
            get { return (GridViewLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// DisplayIndex is read-only here: it is the column's position in Columns, or -1 when
        /// detached. Telerik lets it be set to move the column.
        /// </summary>
        public int DisplayIndex => DataControl?.Columns.IndexOf(this) ?? -1;

        public SortingState SortingState { get; set; } = SortingState.None;

        /// <summary>The name Columns[string] finds the column by: set, else the bound member, else Name.</summary>
        public string UniqueName
        {
            get { return _uniqueName ?? DefaultUniqueName; }
            set { _uniqueName = value; }
        }

        protected virtual string DefaultUniqueName => Name;

        public GridViewDataControl DataControl
        {
            get { return _dataControl; }
            internal set
            {
                _dataControl = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DataControl"));
            }
        }

        /// <summary>
        /// CreateCellElement returns null and Refresh does nothing, and no column type here
        /// overrides them, so cells get no content. Telerik's data columns create an element that
        /// shows the bound value.
        /// </summary>
        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem) => null;

        public virtual void Refresh() { }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }

        protected override string DefaultUniqueName => DataMemberBinding?.Path?.Path ?? base.DefaultUniqueName;
    }

    public class GridViewDataColumn : GridViewBoundColumnBase { }

    /// <summary>The grid's columns; each column added is told which grid it belongs to.</summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        readonly GridViewDataControl _owner;

        internal GridViewColumnCollection(GridViewDataControl owner) { _owner = owner; }

        public GridViewColumn this[string uniqueName] => this.FirstOrDefault(c => c.UniqueName == uniqueName);

        protected override void InsertItem(int index, GridViewColumn item)
        {
            base.InsertItem(index, item);
            item.DataControl = _owner;
        }

        protected override void SetItem(int index, GridViewColumn item)
        {
            this[index].DataControl = null;
            base.SetItem(index, item);
            item.DataControl = _owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].DataControl = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var column in this) column.DataControl = null;
            base.ClearItems();
        }
    }

    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, GridViewColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }
        public GridViewColumn Column { get; }
    }

    public class GridViewColumnEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
    }

    public class ColumnWidthChangedEventArgs : GridViewColumnEventArgs { }

    public class GridViewSortedEventArgs : GridViewColumnEventArgs { }

    public class GridViewAutoGeneratingColumnEventArgs : GridViewColumnEventArgs
    {
        public bool Cancel { get; set; }
    }
}
