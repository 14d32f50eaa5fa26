using System.Runtime.Serialization;

using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	/// <summary>
	/// Parameter class for the buy / sell value study.
	/// </summary>
	[DataContract]
	public class BuySellValueParameters : StudyParameters
	{
		private bool showPercentage;

		/// <summary>
		/// Get or set the showPercentage value.
		/// </summary>
		[DataMember]
		public bool ShowPercentage
		{
			get { return this.showPercentage; }
			set { this.showPercentage = value; }
		}

		/// <summary>No params to show</summary>
		public override string GetParamValueLabel()
		{
			// An empty label means this study adds no parameter text after its name on the chart.
			return "";
		}
	}
}
