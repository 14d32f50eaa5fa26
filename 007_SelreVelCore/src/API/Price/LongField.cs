using System;

namespace SelreVel.Core.API.Price
{
    /// <summary>A 64-bit integer field (volumes). The gap holds Int64.MinValue + 2, as IntField's does for int.</summary>
    public sealed class LongField : BaseFieldUpdate
    {
        public static LongField Gap = new LongField(Int64.MinValue + 2);

        private readonly long longValue;

        public LongField(long field) : base(FieldType.LONG)
        {
            longValue = field;
        }

        public long LongValue
        {
            get { return longValue; }
        }

        public override bool IsGap
        {
            get { return longValue == Gap.longValue; }
        }

        public override int CompareTo(object o)
        {
            LongField p2 = o as LongField;
            if (p2 == null) return base.CompareTo(o);
            else if (IsGap && !p2.IsGap) return -1;
            else if (!IsGap && p2.IsGap) return 1;
            else return longValue.CompareTo(p2.longValue);
        }

        public override bool Equals(object obj)
        {
            LongField p2 = obj as LongField;
            return p2 != null && longValue == p2.longValue;
        }

        public override int GetHashCode()
        {
            return longValue.GetHashCode();
        }

        public override object ToPrimitiveObject()
        {
            if (IsGap) return 0L;
            return longValue;
        }

        public override string ToString()
        {
            return IsGap ? "Gap" : longValue.ToString();
        }
    }
}
