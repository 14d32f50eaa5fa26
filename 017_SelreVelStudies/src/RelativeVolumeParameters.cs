/*
 * Holds the relative-volume settings, all serialized: Period as a double defaulting to 5, Shift
 * defaulting to 0 and the Percentage flag defaulting to false. The parameter label shows only
 * Period.
 */
using SelreVel.Core.API.Util;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    [LocalizationResourceType(typeof(RelativeVolume))]
    public class RelativeVolumeParameters : StudyParameters
    {
        private double period = 5;
        private int shift;
        private bool percentage;

        [DataMember]
        public double Period { get { return period; } set { period = value; } }
        [DataMember]
        public int Shift { get { return shift; } set { shift = value; } }
        [DataMember]
        public bool Percentage { get { return percentage; } set { percentage = value; } }

        public override string GetParamValueLabel()
        {
            return Period.ToString();
        }
    }
}
