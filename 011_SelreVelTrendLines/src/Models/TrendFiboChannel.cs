/*
 * Two-segment channel whose base line has Value 0 and whose move line has Value 100, both extended
 * past each end and read back by index.
 */
namespace SelreVel.TrendLines.Models
{
    public class TrendFiboChannel : TrendObject
    {
        public TrendFiboChannel()
        {
            RangeLineSegment bl = new RangeLineSegment();
            // Setting 0 matches the field's default; MoveLine depends on the range line being
            // added second.
            bl.Value = 0;
            bl.ExtendedPoints = EndPoints.Both;
            Segments.Add(bl);
            RangeLineSegment rl = new RangeLineSegment();
            rl.Value = 100;
            rl.ExtendedPoints = EndPoints.Both;
            Segments.Add(rl);
        }

        public TrendLineSegment BaseLine
        {
            get
            {
                return Segments[0];
            }
        }

        public TrendLineSegment MoveLine
        {
            get
            {
                return Segments[1];
            }
        }
    }
}
