/*
 * Simplest trend object: one segment whose start and end points are exposed directly.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendLine : TrendObject
    {
        public TrendLine()
        {
            TrendLineSegment line = new TrendLineSegment();
            Segments.Add(line);
        }

        /// <summary>
        /// Returns the segment's own TrendPoint object, so setting Price or Time on it moves the
        /// line itself.
        /// </summary>
        public TrendPoint StartPoint
        {
            get
            {
                return Line.StartPoint;
            }
        }

        public TrendPoint EndPoint
        {
            get
            {
                return Line.EndPoint;
            }
        }

        protected TrendLineSegment Line
        {
            get
            {
                return Segments[0];
            }
        }
    }
}
