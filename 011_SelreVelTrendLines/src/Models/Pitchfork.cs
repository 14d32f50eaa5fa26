/*
 * Four-segment pitchfork model built in a fixed order that the named properties depend on: a base
 * line, a centre line extended both ways, and start and end lines extended past their end points.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class Pitchfork : TrendObject
    {
        public Pitchfork()
        {
            // The base line keeps the default extension flags, so neither IsExtended property is
            // true for it; replacing or reordering Segments would make the index-based properties
            // return other lines.
            TrendLineSegment bl = new TrendLineSegment();
            Segments.Add(bl);

            TrendLineSegment mpl = new TrendLineSegment();
            mpl.ExtendedPoints = EndPoints.Both;
            Segments.Add(mpl);

            TrendLineSegment spl = new TrendLineSegment();
            spl.ExtendedPoints = EndPoints.End;
            Segments.Add(spl);

            TrendLineSegment epl = new TrendLineSegment();
            epl.ExtendedPoints = EndPoints.End;
            Segments.Add(epl);
        }
        public TrendLineSegment BaseLine
        {
            get
            {
                return Segments[0];
            }
        }

        public TrendLineSegment CenterLine
        {
            get
            {
                return Segments[1];
            }
        }

        public TrendLineSegment StartLine
        {
            get
            {
                return Segments[2];
            }
        }

        public TrendLineSegment EndLine
        {
            get
            {
                return Segments[3];
            }
        }
    }
}
