/*
 * Holds Momentum's settings: a serialized period that defaults to 10, and a serialized choice of
 * price series. The delay is derived from the period.
 */
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace SelreVel.Studies
{
	[DataContract]
	public class MomentumParameters : StudyParameters
	{
		#region Protected fields
		private int period = 10;
		private DataSeries price = DataSeries.FirstStudy;

		#endregion
		
		#region Public Methods
		public override string ToString()
		{
			return period.ToString();
		}
		#endregion // Public Methods
		
		#region Public Properties
		[DataMember]
		public int Period
		{
			get { return period; }
			set
			{
				// Zero or negative values are ignored and the previous period is kept.
				if (value > 0)
				{
					period = value;
				}
			}
		}
		
		[DataMember]
		public DataSeries Price
		{
			get { return price; }
			set { price = value; }
		}

		public override int Delay
		{
			// Delay equals the period, so Momentum blanks at least its first period output slots.
			get { return period; }
		}
		#endregion // Public Properties

		#region Base Class Overrides
		public override string GetParamValueLabel()
		{
			return Period.ToString();
		}
		#endregion
	}
}
