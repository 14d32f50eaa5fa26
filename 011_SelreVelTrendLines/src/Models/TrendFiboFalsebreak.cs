/*
 * Single-segment model: one range line extended past both ends, plus Mirror and Repeat flags saved
 * with the data contract.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendFiboFalsebreak : TrendObject
    {
        public TrendFiboFalsebreak()
        {
            // The segment's Value stays at its default 0, and BaseLine reads it at index 0.
            RangeLineSegment bl = new RangeLineSegment();
            bl.ExtendedPoints = EndPoints.Both;
            Segments.Add(bl);
        }

        public TrendLineSegment BaseLine
        {
            get
            {
                return Segments[0];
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
