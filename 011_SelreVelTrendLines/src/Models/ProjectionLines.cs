/*
 * Channel with two extra labelled segments, A and B, which follow the channel's base and range
 * lines.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class ProjectionLines : ChannelLines
    {
        public ProjectionLines()
        {
            // The ChannelLines constructor runs first, so A lands at index 2 and B at index 3,
            // matching ProjectionA and ProjectionB.
            var a = new TrendLineSegment();
            a.Label = "A";
            Segments.Add(a);

            var b = new TrendLineSegment();
            b.Label = "B";
            Segments.Add(b);
        }

        public TrendLineSegment ProjectionA
        {
            get
            {
                return Segments[2];
            }
        }

        public TrendLineSegment ProjectionB
        {
            get
            {
                return Segments[3];
            }
        }
    }
}
