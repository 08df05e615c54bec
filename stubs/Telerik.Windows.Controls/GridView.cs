// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView): the grid on WPF's MultiSelector, with columns, sort descriptors, editing of the selected item, column generation, rows and cells.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    [ContentProperty("Columns")]
    public class GridViewDataControl : MultiSelector
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewDataControl));

        DataItemCollection _items;

        public GridViewDataControl()
        {
            Columns = new GridViewColumnCollection(this);
        }

        public GridViewColumnCollection Columns { get; }

        public ObservableCollection<SortDescriptor> SortDescriptors { get; } = new ObservableCollection<SortDescriptor>();

        public new DataItemCollection Items => _items ?? (_items = new DataItemCollection(base.Items));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool AutoGenerateColumns { get; set; } = true;

        public SelectionMode SelectionMode
        {
            get { return CanSelectMultipleItems ? SelectionMode.Extended : SelectionMode.Single; }
            set { CanSelectMultipleItems = value != SelectionMode.Single; }
        }

        /// <summary>
        /// CurrentCellInfo and RowInEditMode are plain properties that this stub never updates,
        /// whereas Telerik keeps them on the current cell and the row being edited.
        /// </summary>
        public GridViewCellInfo CurrentCellInfo { get; set; }

        public GridViewRow RowInEditMode { get; set; }

        /// <summary>
        /// This stub never raises ColumnWidthChanged, ColumnReordered, Sorted or RowLoaded. Only
        /// AutoGeneratingColumn and DataLoaded fire, from OnItemsSourceChanged, while Telerik
        /// raises all of them as the grid is used.
        /// </summary>
        public event EventHandler<ColumnWidthChangedEventArgs> ColumnWidthChanged;
        public event EventHandler<GridViewColumnEventArgs> ColumnReordered;
        public event EventHandler<GridViewSortedEventArgs> Sorted;
        public event EventHandler<EventArgs> DataLoaded;
        public event EventHandler<GridViewAutoGeneratingColumnEventArgs> AutoGeneratingColumn;
        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        IEditableCollectionView Editor => base.Items;

        /// <summary>Opens the selected item for editing; false when the grid is read-only or nothing is selected.</summary>
        public bool BeginEdit()
        {
            if (IsReadOnly || SelectedItem == null) return false;
            Editor.EditItem(SelectedItem);
            return true;
        }

        public bool CommitEdit()
        {
            if (Editor.IsEditingItem) Editor.CommitEdit();
            return true;
        }

        public bool CancelEdit()
        {
            if (Editor.IsEditingItem) Editor.CancelEdit();
            return true;
        }

        /// <summary>Applies the sort descriptors to the items.</summary>
        public void Rebind()
        {
            // SortDescriptors reach the view here only when Rebind is called, whereas in Telerik a
            // change to SortDescriptors sorts the grid at once.
            base.Items.SortDescriptions.Clear();
            foreach (var sort in SortDescriptors)
                base.Items.SortDescriptions.Add(new SortDescription(sort.Member, sort.SortDirection));
        }

        /// <summary>With AutoGenerateColumns and no columns yet, adds a column per property of the first item.</summary>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            var first = newValue?.Cast<object>().FirstOrDefault();
            if (AutoGenerateColumns && Columns.Count == 0 && first != null)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(first))
                {
                    var args = new GridViewAutoGeneratingColumnEventArgs
                    {
                        Column = new GridViewDataColumn { Header = property.Name, DataMemberBinding = new Binding(property.Name), IsReadOnly = property.IsReadOnly }
                    };
                    AutoGeneratingColumn?.Invoke(this, args);
                    if (!args.Cancel) Columns.Add(args.Column);
                }
            }
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }
    }

    public class GridViewRowItem : Control
    {
        public GridViewDataControl GridViewDataControl { get; set; }
    }

    public class GridViewRow : GridViewRowItem { }

    public class GridViewCell : ContentControl { }

    public class RowLoadedEventArgs : EventArgs
    {
        public GridViewRowItem Row { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadGridView : GridView.GridViewDataControl { }
}
