/*
 * Line segment with one extra numeric Value, which the trend converters copy to and from
 * TrendLineData.Value.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class ForkRangeLineSegment : TrendLineSegment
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
