/*
 * Model with a single default segment, exposed as BaseLine at index 0 of Segments.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TimeZoneLines : TrendObject
    {
        public TimeZoneLines()
        {
            Segments.Add(new TrendLineSegment());
        }

        public TrendLineSegment BaseLine
        {
            get
            {
                return Segments[0];
            }
        }
    }
}
