namespace AM.SelreVel.Core.API.TSC
{
	/// <summary>
	/// Describes a bar width type with its allowed range and names.
	/// </summary>
	public class BarWidthObject
	{
		private BarWidthVal.BarWidthType bwType;

		private string dispName;
		private string unitName;

		private int min, max;

		/// <summary>
		/// min and max are stored unchecked; BarWidthVal supplies its own MIN_/MAX_ constants.
		/// </summary>
		public BarWidthObject(BarWidthVal.BarWidthType bwType, int min, int max, string dispName, string unitName)
		{
			this.bwType = bwType;
			this.min = min;
			this.max = max;
			this.dispName = dispName;
			this.unitName = unitName;
		}

		public BarWidthVal.BarWidthType Value 
		{
			get{ return bwType; }
		}

		public string DisplayName
		{
			get { return dispName;}
		}
		public string UnitName
		{
			get{ return unitName;}
		}
		public int Minimum
		{
			get{ return min;}
		}
		public int Maximum
		{
			get{ return max;}
		}


		#region Overriding {

		/// <summary>
		/// Equality depends only on the bar width type, not on names or range, and so does
		/// GetHashCode.
		/// </summary>
		public override bool Equals (object obj)
		{
			BarWidthObject compareVal = obj as BarWidthObject;
			if(compareVal != null)
				return compareVal.bwType == bwType;
			else
				return false;
		}

		public override int GetHashCode()
		{
			return bwType.GetHashCode ();
		}

		public override string ToString()
		{
			return dispName;
		}

		#endregion Overriding }
	}
}
