/*
 * Line segment carrying a numeric Value; ChannelLines and TrendFiboChannel set it, and the
 * converters round-trip it.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class RangeLineSegment : TrendLineSegment
    {
        private double value;

        [DataMember]
        public double Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
