/*
 * Typed field values carried in price updates: an abstract base holding a field-type tag and a
 * color, and sealed subclasses for bates, booleans, colors, directions, doubles and full ticks.
 * Each subclass marks a missing value as a gap, mostly by reference identity with its own static
 * Gap instance, and its Equals and the base == treat two gaps as equal and a gap as unequal to any
 * value. ToPrimitiveObject gives a plain value, and the base CompareTo falls back to comparing
 * those values as strings when the other object is not the same subclass.
 */
namespace SelreVel.Core.API.Price
{
    using System;
    using System.Windows.Media;
    using SelreVel.Core.API.Util;

    /// <summary>
    /// Root of all field values; subclasses must supply IsGap and ToPrimitiveObject, which the base
    /// equality and ordering both rely on.
    /// </summary>
    public abstract class BaseFieldUpdate : IComparable
	{
		public enum FieldType : int
		{
		    ASPEN_PRICE = 0,
			BATE = 1,
			BOOLEAN = 2,
			COLOR = 3,
			DIRECTION = 4,
			DOUBLE = 5,
			FULLTICK = 6,
			INT = 7,
			INSTRUMENT_TYPE = 8,
			MULTIPRICE = 9,
			SCALE = 10,
			STRING = 11,
			TIME = 12,
			LONG = 13,
			SPLIT_INFO = 14,
			// Kinds of study line the chart manager sends to the page (StudyLineFullUpdate.FieldType).
			SIMPLE = 15,
			STUDY_DIRECTION = 16,
			STUDY_TEXT = 17,
			VIEW_TIC = 18
		};

        /// <summary>
        /// Marks "no color"; ColorField also reads a transparent color as its gap.
        /// </summary>
        protected static readonly Color NO_COLOR = Colors.Transparent;

		private Color color;
		private readonly FieldType fieldType;

        /// <summary>
        /// True when the field carries no value; most subclasses decide this by reference identity
        /// with their static Gap singleton.
        /// </summary>
        public abstract bool IsGap { get; }

        public abstract Object ToPrimitiveObject();

        protected BaseFieldUpdate(FieldType fieldType)
		{
			color = NO_COLOR;
            this.fieldType = fieldType;
		}

		protected BaseFieldUpdate(Color color, FieldType fieldType)
		{
			this.color = color;
		    this.fieldType = fieldType;
		}

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		public FieldType FieldUpdateType
		{
		    get { return fieldType; }
		}

		/// <summary>
		/// Orders by the string form of each side's primitive value, so 10.0 sorts before 9.0 as
		/// text; anything that is not a field update sorts after this one.
		/// </summary>
		public virtual int CompareTo(Object o)
		{
			BaseFieldUpdate baseField = o as BaseFieldUpdate;
			if (baseField != null)
			{
				return ToPrimitiveObject().ToString().CompareTo(baseField.ToPrimitiveObject().ToString());
			}
			return -1;
		}

		/// <summary>
		/// Null checks go through object casts so they do not call this operator again; gaps are
		/// settled before Equals so two gaps compare equal without looking at their values.
		/// </summary>
		public static bool operator==(BaseFieldUpdate a, BaseFieldUpdate b)
		{
			if ((Object) a == null || (Object) b == null)
			    return (Object) a == (Object) b;

			if (a.IsGap || b.IsGap)
			{
				return a.IsGap && b.IsGap;
			}
			return a.Equals(b);
		}

		public static bool operator !=(BaseFieldUpdate a, BaseFieldUpdate b)
		{
		    return !(a == b);
		}
	}
	
	/// <summary>
	/// A bate value as a field; the gap holds AspenBate.LastBate but is told apart only by identity
	/// with Gap.
	/// </summary>
	public sealed class BateField : BaseFieldUpdate
{
		private readonly AspenBate bate;

    	public override bool IsGap 
        { get { return (Object) this == (Object) Gap; } }

        /// <summary>
        /// Built by the private constructor; IsGap is true for this exact instance only.
        /// </summary>
        public static BateField Gap = new BateField(); 

    	private BateField() : base(FieldType.BATE)
		{
			bate = AspenBate.LastBate;
		}

		public BateField(AspenBate bate) : base(FieldType.BATE)
		{
			this.bate = bate;
		}

		public AspenBate BateValue
		{
			get { return bate; }
		}

        /// <summary>
        /// A gap sorts before any value. Otherwise the difference is taken as other minus this, so
        /// a higher bate code sorts first, and equal codes fall to the extension in the same
        /// reversed order.
        /// </summary>
        public override int CompareTo(Object o)
		{
			BateField field = o as BateField;
			if (field == null)
			{
				return base.CompareTo(o);
			}
            if (IsGap && !field.IsGap)
            {
                return -1;
            }
            if (!IsGap && field.IsGap)
            {
                return 1;
            }
            if (BateValue.MyBateCode != field.BateValue.MyBateCode)
			{
				return field.BateValue.MyBateCode - BateValue.MyBateCode;
			}
			return field.BateValue.MyBateExtension - BateValue.MyBateExtension;
		}

		public override bool Equals(Object obj)
		{
			BateField field = obj as BateField;
			if (field == null)
			{
				return false;
			}
			if (IsGap || field.IsGap)
			{
			    return IsGap && field.IsGap;
			}
			return BateValue.Equals(field.BateValue);
		}

        /// <summary>
        /// Gives the code as text even for the gap, where it is LastBate's code.
        /// </summary>
        public override Object ToPrimitiveObject()
		{
			return BateValue.MyBateCode.ToString();
		}

        public override string ToString()
		{
			return IsGap ? "Gap" : BateValue.ToString();
		}
	}

    /// <summary>
    /// A boolean as a field; the gap leaves the value at false and is told apart only by identity
    /// with Gap.
    /// </summary>
    public sealed class BooleanField : BaseFieldUpdate

    {
        private readonly bool boolValue;

        public override bool IsGap
        { get { return (Object)this == (Object)Gap; } }

        public static BooleanField Gap = new BooleanField();

        private BooleanField() : base(FieldType.BOOLEAN)
		{
		}

        public BooleanField(bool field) : base(FieldType.BOOLEAN)
		{
            boolValue = field;
		}

		public bool BooleanValue
		{
			get { return boolValue; }
		}

        /// <summary>
        /// Non-gap values order false before true; a gap against a value falls back to the base
        /// string comparison, where the gap's primitive is an empty string.
        /// </summary>
        public override int CompareTo(Object o)
		{
			BooleanField field = o as BooleanField;
			if (field == null)
			{
				return -1;
			}
            if (IsGap && !field.IsGap)
            {
                return base.CompareTo(o);
            }
            if (!IsGap && field.IsGap)
            {
                return 1;
            }
            if (BooleanValue && !field.BooleanValue)
            {
                return 1;
            }
			if (!BooleanValue && field.BooleanValue)
			{
				return -1;
			}
			return 0;
		}

		public override bool Equals(Object obj)
		{
			BooleanField field = obj as BooleanField;
			if (field == null)
			{
				return false;
			}
            if (IsGap || field.IsGap)
            {
                return IsGap && field.IsGap;
            }
            return BooleanValue == field.BooleanValue;
		}

        /// <summary>
        /// The gap yields an empty string rather than a bool, so callers must not assume the boxed
        /// type.
        /// </summary>
        public override Object ToPrimitiveObject()
		{
            return (IsGap ? (Object) "" : boolValue);
		}

        public override string ToString()
		{
			return (IsGap ? "Gap" : boolValue.ToString());
		}
    }

	/// <summary>
	/// A color as a field; there is no Gap singleton, and any transparent color, including the one
	/// the private constructor sets, counts as a gap.
	/// </summary>
	public sealed class ColorField : BaseFieldUpdate
	{
        private ColorField() : base(FieldType.COLOR)
		{
        }

        public ColorField(Color color) : base(color, FieldType.COLOR)
		{
		}

		public override bool IsGap
		{
            get { return Color == NO_COLOR; }
        }

		public override int CompareTo(Object o)
		{
			ColorField field = o as ColorField;
			if (field == null)
			{
				return base.CompareTo(o);
			}
			if (IsGap && !field.IsGap)
			{
				return -1;
			}
			if (!IsGap && field.IsGap)
			{
				return 1;
			}
			// Channels are compared in alpha, blue, red, green order, each as a byte difference;
			// for example A 255 vs 128 gives 127 before any other channel is looked at.
			if (Color.A != field.Color.A)
			{
				return Color.A - field.Color.A;
			}
			if (Color.B != field.Color.B)
			{
				return Color.B - field.Color.B;
			}
			if (Color.R != field.Color.R)
			{
				return Color.R - field.Color.R;
			}
			return Color.G - field.Color.G;
		}

		public override bool Equals(Object obj)
		{
			ColorField field = obj as ColorField;
			if (field == null)
			{
				return false;
			}
			if (IsGap || field.IsGap)
			{
			    return IsGap && field.IsGap;
			}
			return Color == field.Color;
		}

        public override Object ToPrimitiveObject()
		{
			return (IsGap ? (Object) "" : Color.ToString());
		}

        public override string ToString()
		{
			return (IsGap ? "Gap" : Color.ToString());
		}
    }

	/// <summary>
	/// One direction or a short history of them, newest at index 0.
	/// </summary>
	public sealed class DirectionField : BaseFieldUpdate
	{
	    public enum Direction
	    {
		    UP = 1,
			FLAT = 0,
			DOWN = -1,
			EMPTY = -2
		}

		/// <summary>
		/// Length is fixed at construction; the gap and the single-value constructor use length 1,
		/// and the gap's entry is FLAT, the enum's zero value.
		/// </summary>
		private readonly Direction[] dirValue;

		public override bool IsGap
		{
			get { return (Object) this == (Object) Gap; }
		}

	    public static DirectionField Gap = new DirectionField(); 

		private DirectionField() : base(FieldType.DIRECTION)
		{
			dirValue = new Direction[1];
		}

		public DirectionField(Direction dir) : base(FieldType.DIRECTION)
		{
			dirValue = new Direction[1];
			dirValue[0] = dir;
		}

		/// <summary>
		/// The copy keeps the caller's later changes out; the array must not be empty, because
		/// DirectionValue reads index 0.
		/// </summary>
		public DirectionField(Direction[] dir) : base(FieldType.DIRECTION)
		{
            dirValue = (Direction[]) dir.Clone();
		}

		public Direction DirectionValue
		{
			get { return dirValue[0]; }
		}

		/// <summary>
		/// Returns the held array itself, so changes made by PutDirectionValue show through it.
		/// </summary>
		public Direction[] DirectionArrayValue
		{
		    get { return dirValue; }
		}

		/// <summary>
		/// Shifts every entry one place toward the end, dropping the last, then stores the new
		/// value first; for example [UP, DOWN] after PutDirectionValue(FLAT) is [FLAT, UP].
		/// </summary>
		public void PutDirectionValue(Direction d)
		{
			for (int i = dirValue.Length - 1; i > 0; i--)
			{
				dirValue[i] = dirValue[i - 1];
			}

			dirValue[0] = d;
		}

		public override int CompareTo(Object o)
		{
			DirectionField field = o as DirectionField;
			if (field == null)
			{
				return base.CompareTo(o);
			}

			if (IsGap && !field.IsGap)
			{
				return -1;
			}

			if (!IsGap && field.IsGap)
			{
				return 1;
			}

            // Only the newest entry is compared, by enum value; UP (1) against DOWN (-1) gives 2,
            // and EMPTY (-2) sorts lowest.
            return DirectionValue - field.DirectionValue;
		}

		public override bool Equals(Object obj)
		{
			DirectionField field = obj as DirectionField;
			if (field == null)
			{
				return false;
			}
			if (IsGap || field.IsGap)
			{
			    return IsGap && field.IsGap;
			}

			return DirectionValue == field.DirectionValue;
		}

		/// <summary>
		/// One character per entry, newest first: UP "+", FLAT "=", DOWN "-", anything else a
		/// space; [UP, FLAT, DOWN, EMPTY] gives "+=- ".
		/// </summary>
		private String BuildDirectionString()
		{
			var sb = new System.Text.StringBuilder();
			foreach (Direction dirChar in DirectionArrayValue)
			{
				if (dirChar == Direction.UP)
				{
					sb.Append("+");
				}
				else if (dirChar == Direction.FLAT)
				{
					sb.Append("=");
				}
				else if (dirChar == Direction.DOWN)
				{
					sb.Append("-");
				}
				else
				{
					sb.Append(" ");
				}
			}

			return sb.ToString();
		}

        public override Object ToPrimitiveObject()
		{
			return (IsGap ? (Object) "" : BuildDirectionString());
		}

        public override string ToString()
		{
			return IsGap ? "Gap" : BuildDirectionString();
		}
	}

	/// <summary>
	/// A double as a field; the gap stores Double.MinValue but is told apart only by identity with
	/// Gap.
	/// </summary>
	public sealed class DoubleField : BaseFieldUpdate 
	{
		private readonly double doubleValue;

		public override bool IsGap
		{
            get { return (Object) this == (Object) Gap; }
		}

        public static DoubleField Gap = new DoubleField(); 

		private DoubleField() : base(FieldType.DOUBLE)
		{
			doubleValue = Double.MinValue;
		}

        public DoubleField(float field) : this((double) field)
		{
		}

		public DoubleField(double field) : base(FieldType.DOUBLE)
		{
			doubleValue = field;
		}

		public double DoubleValue
		{
			get { return doubleValue; }
		}

	    /// <summary>
	    /// Maps sentinel doubles to decimal limits instead of casting them: MinValue and NaN become
	    /// decimal.MinValue, MaxValue becomes decimal.MaxValue.
	    /// </summary>
	    public decimal DecimalValue
        {
            get
            {
                if (doubleValue == Double.MinValue)
                {
                    // With all three 32-bit parts set, this is the largest decimal magnitude; the
                    // true flag makes it negative.
                    return new decimal(-1, -1, -1, true, 0);
                }
                else if (doubleValue == Double.MaxValue)
                {
                    return new decimal(-1, -1, -1, false, 0);
                }
                else if (Double.IsNaN(doubleValue))
                {
                    return new decimal(-1, -1, -1, true, 0);
                }
                // Other doubles outside decimal's range make this cast throw OverflowException.
                return (decimal) doubleValue;
            }
        }

        public override int CompareTo(Object o)
		{
			DoubleField field = o as DoubleField;
			if (field == null)
			{
				return base.CompareTo(o);
			}

			if (IsGap && !field.IsGap)
			{
				return -1;
			}

			if (!IsGap && field.IsGap)
			{
				return 1;
			}

			// Only the sign of the difference is returned; if either value is NaN the difference
			// is NaN, neither test holds, and 0 results.
			Double difference = DoubleValue - field.DoubleValue;
			if (difference < 0)
			{
				return -1;
			}
			else if (difference > 0)
			{
				return 1;
			}
			return 0;
		}

		public override bool Equals(Object obj)
		{
			DoubleField field = obj as DoubleField;
			if (field == null)
			{
				return false;
			}
			
			if (IsGap || field.IsGap)
			{
				return IsGap && field.IsGap;
			}

			// Plain double equality, so a NaN value is never equal to another NaN.
			return DoubleValue == field.DoubleValue;
		}

        public override Object ToPrimitiveObject()
		{
			// The gap yields a boxed int 0, not a double.
			return (IsGap ? (Object) 0 : doubleValue);
		}

        public override string ToString()
		{
            return (IsGap ? "Gap" : doubleValue.ToString());
        }
    }
	
	/// <summary>
	/// A price, bate and size as one field.
	/// </summary>
	public sealed class FullTick : BaseFieldUpdate
	{
	    public static FullTick Gap = new FullTick(); 

        private readonly AspenPrice price;
		private readonly AspenBate bate;
		private readonly long size;

		public FullTick(AspenPrice price, AspenBate bate, long size) : base(FieldType.FULLTICK)
		{
			this.price = price;
			this.bate = bate;
			this.size = size;
		}

		public AspenPrice Price
		{
			get { return price; }
		}

		public AspenBate Bate
		{
		    get { return bate; }
		}

		public long Size
		{
			get { return size; }
		}

		public override bool IsGap
		{
            get 
            {
                // Besides the singleton, any tick whose price equals the gap price, whose bate
                // equals LastBate and whose size is 0 also counts as a gap.
                return ((Object) this == (Object) Gap) 
                    || (Price == Gap.Price && Bate.Equals(Gap.Bate) && Size == Gap.Size);
            }
		}

        /// <summary>
        /// Size is left at 0, which the IsGap value test relies on.
        /// </summary>
        private FullTick() : base(FieldType.FULLTICK)
		{
			price = AspenPrice.Gap;
			bate = AspenBate.LastBate;
		}

		public override int CompareTo(Object o)
		{
			FullTick tick = o as FullTick;
			if (tick == null)
			{
				return base.CompareTo(o);
			}

			if (IsGap && !tick.IsGap)
			{
				return -1;
			}

			if (!IsGap && tick.IsGap)
			{
				return 1;
			}

			// Ordering is by price, then bate code, then size, each step reduced to -1, 0 or 1
			// except the price step, which returns AspenPrice's own result.
			int difference = price.CompareTo(tick.price);

			if (difference != 0)
			{
				return difference;
			}

			difference = bate.MyBateCode - tick.bate.MyBateCode;
			if (difference < 0)
			{
				return -1;
			}
			else if (difference > 0)
			{
				return 1;
			}

			difference = (int) (size - tick.size);
			if (difference < 0)
			{
				return -1;
			}
			else if (difference > 0)
			{
				return 1;
			}

			return 0;
		}

        public override bool Equals(Object obj)
		{
			FullTick tick = obj as FullTick;
			if (tick == null)
			{
				return false;
			}

			if (IsGap || tick.IsGap)
			{
				return IsGap && tick.IsGap;
			}

			return (Size == tick.Size && (Bate.Equals(tick.Bate) && price == tick.price));
		}

        /// <summary>
        /// Only the price is used, so ticks differing by bate or size give the same primitive
        /// value.
        /// </summary>
        public override Object ToPrimitiveObject()
		{
			return price.ToPrimitiveObject();
		}

        /// <summary>
        /// Appends "a" for ask, "b" for bid and "s" for settle after the price text, so an ask at
        /// price text "101.5" gives "101.5a"; other bate codes add nothing.
        /// </summary>
        public override string ToString()
		{
			String retString = price.ToString();
			if (bate.MyBateCode == AspenBate.BateCode.ASK)
			{
				retString += "a";
			}
			else if (bate.MyBateCode == AspenBate.BateCode.BID)
			{
				retString += "b";
			}
			else if (bate.MyBateCode == AspenBate.BateCode.SETTLE)
			{
				retString += "s";
			}
			return retString;
		}
	}
}
