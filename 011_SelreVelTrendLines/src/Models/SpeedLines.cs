/*
 * Three-line model whose segments are all extended past their end points, exposed to subclasses
 * through Line1 to Line3 by index.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class SpeedLines : TrendObject
    {
        public SpeedLines()
        {
            // Each segment gets the End flag; Line1, Line2 and Line3 read indices 0, 1 and 2, in
            // this add order.
            TrendLineSegment one = new TrendLineSegment();
            one.ExtendedPoints = EndPoints.End;
            Segments.Add(one);
            TrendLineSegment two = new TrendLineSegment();
            two.ExtendedPoints = EndPoints.End;
            Segments.Add(two);
            TrendLineSegment three = new TrendLineSegment();
            three.ExtendedPoints = EndPoints.End;
            Segments.Add(three);
        }

        protected TrendLineSegment Line1
        {
            get
            {
                return Segments[0];
            }
        }

        protected TrendLineSegment Line2
        {
            get
            {
                return Segments[1];
            }
        }

        protected TrendLineSegment Line3
        {
            get
            {
                return Segments[2];
            }
        }
    }
}
