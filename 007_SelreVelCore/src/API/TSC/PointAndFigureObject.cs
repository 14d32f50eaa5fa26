using System;

namespace SelreVel.Core.API.TSC
{
	/// <summary>
	/// Encapsulates string and value information for Point and Figure methods
	/// </summary>
	public class PointAndFigureObject
	{
		/// <summary>
		/// This pairs a P&amp;F method with its localized name for display.
		/// </summary>
		private BarWidthVal.PointAndFigureMethod pfMethod;
		private string dispName;
		/// <summary>
		/// Constructor contains parameters of an object
		/// </summary>
		/// <param name="pfMethod">Point and Figure method used to draw a column</param>
		/// <param name="dispName">Name to display in UI</param>
		public PointAndFigureObject(BarWidthVal.PointAndFigureMethod pfMethod, string dispName)
		{
			this.pfMethod = pfMethod;
			this.dispName = dispName;
		}
		/// <summary>
		/// Gets the data value of the Point and Figure method
		/// </summary>
		public BarWidthVal.PointAndFigureMethod Value
		{
			get
			{
				return pfMethod;
			}
		}
		/// <summary>
		/// Gets the localized string for the Point and Figure method
		/// </summary>
		public string DisplayName
		{
			get
			{
				return dispName;
			}
		}
		/// <summary>
		/// Compares if an Object is a PointAndFigureObject and if the <code>PointAndFigureMethod</code>
		/// </summary>
		/// <param name="obj">Object to compare</param>
		/// <returns>true if objects are same</returns>
		public override bool Equals(object obj)
		{
			// Only the method is compared; the localized name is ignored, so lookups match across
			// languages.
			PointAndFigureObject o = obj as PointAndFigureObject;
			return (o != null &&
				o.pfMethod == pfMethod);
			
		}

		public override int GetHashCode()
		{
 			return pfMethod.GetHashCode();
		}
		/// <summary>
		/// Gets the localized string of the <code>DisplayName</code> 
		/// </summary>
		public override string ToString()
		{
			return dispName;
		}
	}
}
