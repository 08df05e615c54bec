// Stand-in for Telerik UI for WPF (Telerik.Windows.Data, Telerik.Windows.Persistence, Telerik.Windows.Controls.Data.Filtering): sort descriptors, the grid's item list and a paged collection view over a sequence.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace Telerik.Windows.Data
{
    public class SortDescriptor
    {
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    /// <summary>The grid's items as shown, with their positions and change notifications.</summary>
    public class DataItemCollection : IEnumerable, INotifyCollectionChanged
    {
        readonly ItemCollection _items;

        internal DataItemCollection(ItemCollection items) { _items = items; }

        public int Count => _items.Count;

        public object this[int index] => _items[index];

        public int IndexOf(object item) => _items.IndexOf(item);

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { ((INotifyCollectionChanged)_items).CollectionChanged += value; }
            remove { ((INotifyCollectionChanged)_items).CollectionChanged -= value; }
        }

        public IEnumerator GetEnumerator() => ((IEnumerable)_items).GetEnumerator();
    }

    /// <summary>The items of a sequence, read once; LoadSize is the page size a grid would fetch.</summary>
    public class VirtualQueryableCollectionView : ObservableCollection<object>
    {
        public VirtualQueryableCollectionView(IEnumerable source) : base(source.Cast<object>()) { }

        public int LoadSize { get; set; }
    }
}

namespace Telerik.Windows.Persistence
{
    public class PersistenceManager { }
}

namespace Telerik.Windows.Controls.Data.Filtering
{
    public static class Filter { }
}
