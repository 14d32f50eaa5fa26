using SelreVel.Core.API.Instruments;

namespace SelreVel.Core.API.Price
{
    /// <summary>A stock split (ratios and date). The gap holds no split.</summary>
    public sealed class SplitInfoField : BaseFieldUpdate
    {
        public static SplitInfoField Gap = new SplitInfoField(null);

        private readonly SplitInfo splitInfo;

        public SplitInfoField(SplitInfo splitInfo) : base(FieldType.SPLIT_INFO)
        {
            this.splitInfo = splitInfo;
        }

        public SplitInfo SplitInfoValue
        {
            get { return splitInfo; }
        }

        public override bool IsGap
        {
            get { return splitInfo == null; }
        }

        public override int CompareTo(object o)
        {
            SplitInfoField p2 = o as SplitInfoField;
            if (p2 == null) return base.CompareTo(o);
            else if (IsGap && !p2.IsGap) return -1;
            else if (!IsGap && p2.IsGap) return 1;
            else if (IsGap) return 0;
            else return splitInfo.CompareTo(p2.splitInfo);
        }

        public override bool Equals(object obj)
        {
            SplitInfoField p2 = obj as SplitInfoField;
            return p2 != null && Equals(splitInfo, p2.splitInfo);
        }

        public override int GetHashCode()
        {
            return splitInfo == null ? 0 : splitInfo.GetHashCode();
        }

        public override object ToPrimitiveObject()
        {
            if (IsGap) return "";
            return splitInfo.ToString();
        }

        public override string ToString()
        {
            return IsGap ? "Gap" : splitInfo.ToString();
        }
    }
}
