/*
 * An observable collection that holds one display color and a use-it flag and pushes both onto its
 * items. Every item that is inserted or replaced is stamped with the current values. Changing
 * either property rewrites it on all items already held, so any color an item had before is
 * overwritten.
 */
using System.Collections.ObjectModel;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	public class DisplayCollection<T> : ObservableCollection<T>, IDisplayColor where T : IDisplayColor
	{
		#region Protected fields
		private ThemeColor displayColor;
		private bool useDisplayColor;
		#endregion
		
		#region Protected Methods
		/// <summary>
		/// The item is stamped before the base insert runs, so handlers of the collection-changed
		/// event already see the collection's color on it.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			item.DisplayColor = displayColor;
			item.UseDisplayColor = useDisplayColor;
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, T item)
		{
			item.DisplayColor = displayColor;
			item.UseDisplayColor = useDisplayColor;
			base.SetItem(index, item);
		}
		#endregion // Protected Methods
		
		#region Public Properties
		public virtual ThemeColor DisplayColor 
		{
			get { return displayColor; }
			set 
			{
				displayColor = value;
				foreach(T i in this) 
				{
					i.DisplayColor = value;
				}
			}
		}
		
		public virtual bool UseDisplayColor
		{
			get { return useDisplayColor; }
			set 
			{
				useDisplayColor = value;
				foreach(T i in this) 
				{
					// Removed items are not reset and keep the values last stamped on them.
					i.UseDisplayColor = value;
				}
			}
		}
		#endregion // Public Properties
		
		#region Public Methods
		/// <summary>
		/// Gives the shared color when the flag is on, otherwise the color passed in; with the flag
		/// off the argument comes back unchanged.
		/// </summary>
		public virtual ThemeColor GetColor(ThemeColor color)
		{
			return useDisplayColor ? displayColor : color;
		}
		#endregion // Public Methods
	}
}
