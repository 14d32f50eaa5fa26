/*
 * Two-line channel model made of a base line and a range line, both extended past each end, with
 * Mirror and Repeat flags saved with the data contract.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class ChannelLines : TrendObject
    {
        public ChannelLines()
        {
            // Order matters: BaseLine reads index 0 and RangeLine reads index 1; the range line
            // gets Value 100 while the base line keeps the default 0.
            RangeLineSegment bl = new RangeLineSegment();
            bl.ExtendedPoints = EndPoints.Both;
            Segments.Add(bl);
            RangeLineSegment rl = new RangeLineSegment();
            rl.Value = 100;
            rl.ExtendedPoints = EndPoints.Both;
            Segments.Add(rl);
        }

        public TrendLineSegment BaseLine
        {
            get
            {
                return Segments[0];
            }
        }

        public TrendLineSegment RangeLine
        {
            get
            {
                return Segments[1];
            }
        }

        [DataMember]
        public bool Mirror
        {
            get;
            set;
        }

        [DataMember]
        public bool Repeat
        {
            get;
            set;
        }
    }
}
