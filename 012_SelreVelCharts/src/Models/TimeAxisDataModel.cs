using System;
using System.Windows.Media;

using System.Runtime.Serialization;

using SelreVel.Charts.DataModels;

namespace SelreVel.Charts.Models
{
	/// <summary>
	/// Serialisable time-axis settings; the field initialisers and SetDefaults give the defaults used
	/// when a value is absent.
	/// </summary>
	[DataContract]
	public class TimeAxisDataModel
	{
    AlignmentX alignment = AlignmentX.Right;

    [DataMember]
    public AlignmentX Alignment
    {
      get { return alignment; }
      set { alignment = value; }
    }

    bool autoScale = true;

    [DataMember]
    public bool AutoScale
    {
      get { return autoScale; }
      set { autoScale = value; }
    }

    ///<summary>Save the bar index</summary>
    int barIndex = -1;

    ///<summary>Save the bar index</summary>
    [DataMember]
    public int BarIndex
    {
      get { return barIndex; }
      set { barIndex = value; }
    }

    double barPitch = 10;

    [DataMember]
    public double BarPitch
    {
      get { return barPitch; }
      set { barPitch = value; }
    }

    /// <summary>
    /// DateTime.MaxValue means no reference time has been set.
    /// </summary>
    DateTime refTime = DateTime.MaxValue;

    [DataMember]
    public DateTime RefTime
    {
      get { return refTime; }
      set { refTime = value; }
    }

		public TimeAxisDataModel()
		{
		}

		[OnDeserializing]
		void SetDefaults(StreamingContext context)
		{
			alignment = AlignmentX.Right;
			autoScale = true;
			barIndex = -1;
			barPitch = 10;
			refTime = DateTime.MaxValue;
		}
	}
}
