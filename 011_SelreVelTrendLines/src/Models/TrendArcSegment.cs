/*
 * Line segment that also stores an arc's Size and SweepDirection, both WPF value types saved as
 * contract members; RangeArcSegment builds on it.
 */
using System.Windows;
using System.Runtime.Serialization;
using System.Windows.Media;


namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendArcSegment : TrendLineSegment
    {
        private Size size;
        private SweepDirection direction;

        [DataMember]
        public Size Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        [DataMember]
        public SweepDirection SweepDirection
        {
            get { return this.direction; }
            set { this.direction = value; }
        }
    }
}
