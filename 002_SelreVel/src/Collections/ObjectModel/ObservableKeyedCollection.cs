using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace SelreVel.Collections.ObjectModel
{
	///<summary>
	/// A keyed collection that reports its changes like ObservableCollection: CollectionChanged
	/// for every insert, remove, replace and clear, and PropertyChanged for Count and Item[].
	///</summary>
	public abstract class ObservableKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event PropertyChangedEventHandler PropertyChanged;

		protected override void InsertItem(int index, TItem item)
		{
			base.InsertItem(index, item);
			OnCountChanged();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		protected override void RemoveItem(int index)
		{
			TItem item = this[index];
			base.RemoveItem(index);
			OnCountChanged();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		protected override void SetItem(int index, TItem item)
		{
			TItem oldItem = this[index];
			base.SetItem(index, item);
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			OnCountChanged();
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
				CollectionChanged(this, e);
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}

		private void OnCountChanged()
		{
			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
		}
	}
}
