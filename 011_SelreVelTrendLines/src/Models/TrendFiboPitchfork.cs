/*
 * Pitchfork layout of four segments added in a fixed order: a base line with default flags, a
 * centre line extended both ways, and start and end lines extended past their end points.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendFiboPitchfork : TrendObject
    {
        public TrendFiboPitchfork()
        {
            // BaseLine, CenterLine, StartLine and EndLine read indices 0 to 3, so a reordered or
            // replaced Segments list changes what they return.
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
