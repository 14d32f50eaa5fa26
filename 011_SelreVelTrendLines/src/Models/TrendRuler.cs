/*
 * Ruler model made of four default segments, A to D, each keeping the default style and extension
 * flags.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendRuler : TrendObject
    {
        public TrendRuler()
        {
            // LineA to LineD return indices 0 to 3, so their meaning depends on this add order,
            // and a shorter replacement Segments list would make the getters throw.
            TrendLineSegment a = new TrendLineSegment();
            Segments.Add(a);
            TrendLineSegment b = new TrendLineSegment();
            Segments.Add(b);
            TrendLineSegment c = new TrendLineSegment();
            Segments.Add(c);
            TrendLineSegment d = new TrendLineSegment();
            Segments.Add(d);
        }

        public TrendLineSegment LineA
        {
            get
            {
                return Segments[0];
            }
        }

        public TrendLineSegment LineB
        {
            get
            {
                return Segments[1];
            }
        }

        public TrendLineSegment LineC
        {
            get
            {
                return Segments[2];
            }
        }

        public TrendLineSegment LineD
        {
            get
            {
                return Segments[3];
            }
        }
    }
}
