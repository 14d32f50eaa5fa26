/*
 * Parameters holding one period that defaults to 14. Period is serialized. Delay reports the
 * period, and the display label is the period's number.
 */
using System.Runtime.Serialization;

namespace SelreVel.Studies {
	/// <summary>
	/// Study parameters holding a single period.
	/// </summary>
	[DataContract]
	public class PeriodParameters : StudyParameters {
		private int period = 14;

		public PeriodParameters() {
		}

		public PeriodParameters(int period) {
			this.period = period;
		}

		[DataMember]
		public virtual int Period {
			get { return period; }
			set { period = value; }
		}

		/// <summary>
		/// This reads the field directly, so a subclass overriding Period does not change Delay.
		/// </summary>
		public override int Delay {
			get { return period; }
		}

		public override string GetParamValueLabel() {
			return Period.ToString();
		}
	}
}
