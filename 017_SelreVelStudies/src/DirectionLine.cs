/*
 * A study line that also carries a list of DirectionField values alongside the data it inherits
 * from StudyLine, and the parameterless constructor makes it plot as point and figure.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Windows.Media;

using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
	[DataContract]
	public class DirectionLine : StudyLine
	{
		#region Protected fields
		private IList<DirectionField> dirArray;
		#endregion // Protected fields

		#region Constructor
		public DirectionLine() : base()
		{
			// Only the parameterless constructor forces point and figure; the other constructor
			// keeps whatever plot type it is given.
			PlotType = PlotType.PointAndFigure;
		}

		public DirectionLine(string name, double width, ThemeColor color, PlotType plotType) : base(name, width, color, plotType) { }
		#endregion

		#region Public Properties
		/// <summary>
		/// Left out of data contract serialization, so the array has to be set again after the line
		/// is deserialized; the setter stores the list reference as given.
		/// </summary>
		[IgnoreDataMember]
		public IList<DirectionField> DirectionArray
		{
			get
			{
				return dirArray;
			}
			set
			{
				dirArray = value;
			}
		}
		#endregion // Public Properties
	}
}
