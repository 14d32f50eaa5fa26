/*
 * An internal list that stamps its color and flag onto items the same way DisplayCollection does,
 * but only through its own Add. That Add hides List.Add rather than overriding it, so Insert,
 * AddRange, the indexer, or a call through a List<T> or IList<T> reference adds items without
 * stamping them.
 */
using System.Collections.Generic;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	internal class DisplayList<T> : List<T>, IDisplayColor where T : IDisplayColor
	{
		#region Protected fields
		private ThemeColor displayColor;
		private bool useDisplayColor;
		#endregion
		
		#region Public Methods
		public new void Add(T item)
		{
			item.DisplayColor = displayColor;  
			item.UseDisplayColor = useDisplayColor;
			base.Add(item);
		}
		#endregion // Public Methods
		
		#region Public Properties
		public ThemeColor DisplayColor 
		{
			get { return displayColor; }
			set 
			{
				displayColor = value;
				// Setting either property rewrites every item currently held, however it was
				// added.
				foreach(T i in this) 
				{
					i.DisplayColor = value;
				}
			}
		}
		
		public bool UseDisplayColor
		{
			get { return useDisplayColor; }
			set 
			{
				useDisplayColor = value;
				foreach(T i in this) 
				{
					i.UseDisplayColor = value;
				}
			}
		}
		#endregion // Public Properties
		
		#region Public Methods
		public ThemeColor GetColor(ThemeColor color)
		{
			return useDisplayColor ? displayColor : color;
		}
		#endregion // Public Methods
	}
}
