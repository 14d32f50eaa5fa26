using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelreVel.Collections.ObjectModel
{
	///<summary>
	/// A list of items that grows as items are added; with a list given, it wraps that list.
	///</summary>
	public class ExpandableCollection<T> : Collection<T>
	{
		public ExpandableCollection()
			: base()
		{
		}

		public ExpandableCollection(IList<T> list)
			: base(list)
		{
		}
	}
}
