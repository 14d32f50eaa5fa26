using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using SelreVel.Windows.Media;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	[DataContract]
	public class SimpleMovingAverage : MovingAverage
	{
		///<summary> Constructor. </summary>
		public SimpleMovingAverage() : base()
		{
			// The constructor replaces the base class parameters with a set fixed to the Simple
			// type and a period of 5.
			Parameters = new SimpleMovingAverageParameters();
		}
	} // End SimpleMovingAverage

	/// <summary> SimpleMovingAverageParameters defines parameters for SimpleMovingAverage. </summary>
	public class SimpleMovingAverageParameters : MovingAverageParameters
	{
		/// <summary> Type of averaging to perform. Not use by class </summary>
		[IgnoreDataMember]
		[Browsable(false)]
		public override MovingAverageType AverageType
		{
			get {return base.AverageType;}
			set {base.AverageType = value;}
		}
		
		/// <summary>
        /// Constructor that initializes values to default.
        /// </summary>
		public SimpleMovingAverageParameters() : base(MovingAverageType.Simple, 5)
		{
		}
	} // End class SimpleMovingAverageParameters
}
