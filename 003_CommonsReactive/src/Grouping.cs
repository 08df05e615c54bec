/*
 * Holds a key beside an EList of elements and raises change events when the key is set.
 */
using System.ComponentModel;

namespace Commons.Reactive {
	public class Grouping<TKey, TElement>
		: EList<TElement>, INotifyPropertyChanging, INotifyPropertyChanged {
		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;

		private TKey key;

		public TKey Key {
			get {
				return key;
			}
			set {
				// Both events fire even when the new key equals the old one.
				if (PropertyChanging != null)
					PropertyChanging(this, new PropertyChangingEventArgs("Key"));
				key = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("Key"));
			}
		}

		public Grouping() : base(false) {
		}

		public Grouping(TKey key, EList<TElement> elements)
			: base(false) {
			this.key = key;
			// The always-true predicate accepts every element.
			elements.WhereTo<TElement>(this,
				element => true, false);
		}
	}
}
