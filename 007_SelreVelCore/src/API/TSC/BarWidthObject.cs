namespace SelreVel.Core.API.TSC
{
	/// <summary>
	/// Represents the attributes of each value type of BarWidthObject
	/// </summary>
	public class BarWidthObject
	{
		/// <summary>
		/// This holds one type's localized names and its allowed width range for the equations
		/// editor.
		/// </summary>
		private BarWidthVal.BarWidthType bwType;
		private string dispName;
		private string unitName;
		private int min;
		private int max;

		/// <summary>
		/// Constructs the BarWidthObject
		/// </summary>
		public BarWidthObject(BarWidthVal.BarWidthType bwType, int min, int max, string dispName, string unitName)
		{
			this.bwType = bwType;
			this.min = min;
			this.max = max;
			this.dispName = dispName;
			this.unitName = unitName;
		}
		/// <summary>
		/// Gets the value of the BarWidtObject
		/// </summary>
		public BarWidthVal.BarWidthType Value
		{
			get
			{
				return bwType;
			}
		}
		/// <summary>
		/// Gets the base dispay name of the BarWidthObject
		/// </summary>
		public string DisplayName
		{
			get
			{
				return dispName;
			}
		}
		/// <summary>
		/// Gets the unit display name of the BarWidthObject, is related to DisplayName
		/// </summary>
		public string UnitName
		{
			get
			{
				return unitName;
			}
		}
		/// <summary>
		/// Gets the base minimum value of the BarWidthObject
		/// </summary>
		public int Minimum
		{
			get
			{
				return min;
			}
		}
		/// <summary>
		/// Gets the base maximum value of the BarWidthObject
		/// </summary>
		public int Maximum
		{
			get
			{
				return max;
			}
		}

		/// <summary>
		/// Checks if an object is equal by checking if it is a BarWidthObject and checking the <code>value</code>.
		/// </summary>
		/// <param name="obj">BarWidthObject to compare against</param>
		/// <returns>true if equal</returns>
		public override bool Equals(object obj)
		{
			// Equality uses the type only, so entries with different ranges or names still match.
			// Lookups in lists of these objects therefore work by type.
			BarWidthObject o = obj as BarWidthObject;
			return (o != null &&
				o.bwType == bwType);
			
		}

		public override int GetHashCode()
		{
			return bwType.GetHashCode();
		}


		/// <summary>
		/// Returns the BarWidthObject's <code>DisplayName</code>
		/// </summary>
		public override string ToString()
		{
			return dispName;
		}
	}
}
