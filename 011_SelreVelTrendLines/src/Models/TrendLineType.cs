/*
 * Registry that pairs numeric segment type IDs with segment classes in both directions, filled
 * once by the static initializers and queried by TrendViewModel's converters.
 */
using System;
using System.Collections.Generic;
using SelreVel.Windows.Media;

namespace SelreVel.TrendLines.Models
{
	public class TrendLineType
	{
		/// <summary>
		/// Both maps must be declared before the Factory calls below, because static initializers
		/// run in textual order and Factory adds to them.
		/// </summary>
		private static Dictionary<int, Type> idToType = new Dictionary<int, Type>();
		private static Dictionary<Type, int> typeToID = new Dictionary<Type, int>();

		public static int LINE = 0, RANGE_LINE = 1, ARC = 2, RANGE_ARC = 3, FORKRANGE_LINE = 4;
		public static TrendLineType Line = Factory(LINE, typeof(TrendLineSegment));
		public static TrendLineType RangeLine = Factory(RANGE_LINE, typeof(RangeLineSegment));
		public static TrendLineType Arc = Factory(ARC, typeof(TrendArcSegment));
		public static TrendLineType RangeArc = Factory(RANGE_ARC, typeof(RangeArcSegment));
		public static TrendLineType ForkRangeLine = Factory(FORKRANGE_LINE, typeof(ForkRangeLineSegment));

		private TrendLineType(int id, Type type)
		{
			this.ID = id;
			this.Type = type;
		}

        public int ID { get; private set; }

        public Type Type { get; private set; }

        /// <summary>
        /// Registering a duplicate ID or type makes Dictionary.Add throw while the class
        /// initializes.
        /// </summary>
        private static TrendLineType Factory(int id, Type type)
        {
            TrendLineType tlt = new TrendLineType(id, type);
            idToType.Add(id, type);
            typeToID.Add(type, id);
            return tlt;
        }

        /// <summary>
        /// Lookup uses the exact runtime type, so an unregistered subclass gets -1, just as
        /// GetType(int) returns null for an unknown ID such as 5.
        /// </summary>
        public static int GetID(Type type)
        {
            int id;
            if (typeToID.TryGetValue(type, out id)) return id;
            return -1;
        }

        public static Type GetType(int id)
        {
            Type type;
            if (idToType.TryGetValue(id, out type))
                return type;
            return null;
        }
	}
}
