using System.Runtime.Serialization;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	/// <summary> CutlersRsiParameters</summary>
	[DataContract]
	public class CutlersRsiParameters : StudyParameters
	{
		private int period = 14;
		/// <summary>
		/// By default the RSI is computed from the first study's output series rather than a raw
		/// price.
		/// </summary>
		private DataSeries price = DataSeries.FirstStudy;

		///<summary> Number of periods to measure Relative Strength. </summary>
		[DataMember]
		public int Period
		{
			get {return period;}
			set
			{
				// Zero or negative periods are ignored and the previous value is kept.
				if (value > 0)
				{
					period = value;
				}
			}
		}

		/// <summary> Price lookup for this study. </summary>
		[DataMember]
		public DataSeries Price
		{
			get {return price;}
			set {price = value;}
		}

		/// <summary> Specifies start point for this indicator. </summary>
		public override int Delay
		{
			// The delay equals the period, because the first valid bar needs one prior bar plus a
			// full window of changes.
			get {return period;}
		}

		// gets a string representation of the parameters
		public override string ToString()
		{
			return period.ToString();
		}

		/// <summary> Gets a string representation of the parameters </summary>
		public override string GetParamValueLabel()
		{
			return Period.ToString();
		}
	}
}
