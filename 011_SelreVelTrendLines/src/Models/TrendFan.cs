/*
 * Fan model holding one default segment, which subclasses reach through the protected BaseLine at
 * index 0.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendFan : TrendObject
    {
        public TrendFan() 
        {
            Segments.Add(new TrendLineSegment());
        }

        protected TrendLineSegment BaseLine
        {
            get
            {
                return Segments[0];
            }
        }
    }
}
