namespace AM.SelreVel.Core.API.TSC
{
	/// <summary>
	/// Describes a point and figure method with its display name.
	/// </summary>

	public class PointAndFigureObject
	{
		private BarWidthVal.PointAndFigureMethod pfMethod;

		private string dispName;

		/// <summary>
		/// Identity for equality is the method alone; the display name is not compared.
		/// </summary>
		public PointAndFigureObject(BarWidthVal.PointAndFigureMethod pfMethod, string dispName)
		{
			this.pfMethod = pfMethod;
			this.dispName = dispName;
		}

		public BarWidthVal.PointAndFigureMethod Value 
		{
			get{ return pfMethod; }
		}

		public string DisplayName
		{
			get { return dispName;}
		}

		#region Overriding {

		/// <summary>
		/// GetHashCode is based on the method alone, matching Equals.
		/// </summary>
		public override bool Equals (object obj)
		{
			PointAndFigureObject compareVal = obj as PointAndFigureObject;
			if(compareVal != null)
				return compareVal.pfMethod == pfMethod;
			else
				return false;
		}

		public override int GetHashCode()
		{
			return pfMethod.GetHashCode ();
		}

		public override string ToString()
		{
			return dispName;
		}

		#endregion Overriding }
	}
}
