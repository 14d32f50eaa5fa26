/*
 * Deduplicates and serializes WPF dash styles. DashStyleComparer treats two styles as equal when
 * their offsets and dash lists match. DashStyleFactory uses it to return a stock DashStyles
 * instance when a new style matches one. DashStyleModel stores a style as a plain dash array and
 * offset for data contract serialization and rebuilds it through the factory on first read.
 */
namespace SelreVel.Windows.Media
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;
    using System.Runtime.Serialization;

    public class DashStyleComparer : IEqualityComparer<DashStyle>
    {
        public bool Equals(DashStyle x, DashStyle y)
        {
            // Two nulls are equal; a null against a style is not.
            if (x == null || y == null)
            {
                return (x == y);
            }

            if (x.Offset != y.Offset)
            {
                return false;
            }

            if (x.Dashes.Count != y.Dashes.Count)
            {
                return false;
            }

            for (int i = x.Dashes.Count - 1; i >= 0; i--)
            {
                if (x.Dashes[i] != y.Dashes[i])
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(DashStyle obj)
        {
            // Combines only the offset and the dash count, so styles that differ only in dash
            // values share a hash and are told apart by Equals.
            return obj.Offset.GetHashCode() ^ obj.Dashes.Count.GetHashCode();
        }
    }

    [DataContract(Name = "DashStyle")]
    public class DashStyleModel
    {
        private DashStyle dashStyle;
        private double[] dashes;
        private double offset;

        public DashStyleModel()
        { }

        public DashStyleModel(DashStyle dashStyle)
        {
            this.DashStyle = dashStyle;
        }

        [IgnoreDataMember]
        public DashStyle DashStyle
        {
            get
            {
                // After deserialization only dashes and offset are filled in, so the style is
                // built here on first access and kept; later writes to Dashes or Offset do not
                // rebuild it.
                if (dashStyle == null)
                {
                    dashStyle = DashStyleFactory.CreateDashStyle(dashes, offset);
                }
                return dashStyle;
            }
            set
            {
                // Null and the instance already held are ignored; otherwise the dashes are copied
                // into a new array so the serialized values do not alias the style's collection.
                if (dashStyle != value && value != null)
                {
                    dashStyle = value;
                    dashes = new double[dashStyle.Dashes.Count];
                    dashStyle.Dashes.CopyTo(dashes, 0);
                    offset = dashStyle.Offset;
                }
            }
        }

        [DataMember]
        public double[] Dashes
        {
            get
            {
                return this.dashes;
            }
            set
            {
                this.dashes = value;
            }
        }

        [DataMember]
        public double Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                this.offset = value;
            }
        }
    }

    public static class DashStyleFactory
    {
        private static Dictionary<DashStyle, DashStyle> _dashStyles;

        static DashStyleFactory()
        {
            _dashStyles = new Dictionary<DashStyle, DashStyle>(5, new DashStyleComparer());
            _dashStyles.Add(DashStyles.Solid, DashStyles.Solid);
            _dashStyles.Add(DashStyles.Dash, DashStyles.Dash);
            _dashStyles.Add(DashStyles.DashDot, DashStyles.DashDot);
            _dashStyles.Add(DashStyles.DashDotDot, DashStyles.DashDotDot);
            _dashStyles.Add(DashStyles.Dot, DashStyles.Dot);
        }

        public static DashStyle CreateDashStyle(IEnumerable<double> dashes, double offset)
        {
            DashStyle dashStyle = new DashStyle(dashes, offset);

            // A match hands back the shared stock instance in place of the new one; any other
            // input returns the new style.
            if (_dashStyles.ContainsKey(dashStyle))
            {
                dashStyle = _dashStyles[dashStyle];
            }

            return dashStyle;
        }
    }
}
