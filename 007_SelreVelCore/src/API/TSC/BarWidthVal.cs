/*
 * Models a bar interval for a chart series: a BarWidthType plus either a width, for time, tick and
 * volume types, or Point and Figure settings, for the price-based types POINT_AND_FIGURE, RENKO,
 * KAGI and LINEBREAK. The widths of time, tick and volume types are clamped by roundBarWidth when
 * the (type, width) constructor runs. The price-based constructors instead reject non-positive box
 * size, reversal or open values. Equals, GetHashCode and ToString pick their fields by the same
 * price-based type test. BuildLocalizedDescriptors must run before DisplayName, BarWidthObjects or
 * PointAndFigureMethods return filled entries, since the static tables are indexed by enum value
 * and hold nulls until then. ReadXml and WriteXml use one fixed element order.
 */
using System;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SelreVel.Core.API.TSC
{
	/// <summary>
	/// Represents a specific child interval of a bar. Current functionality includes standard
	/// intervals as well as point and figure.
	/// </summary>
	[Serializable]
	public class BarWidthVal : IXmlSerializable
	{
		/// <summary>
		/// Apart from UNKNOWN (-1), the members run 0 to 12 in declaration order and are used as
		/// indexes into barWidthObjects, so the 13 of them match MAX_BAR_WIDTH_TYPES and the array
		/// length. The names are also written to and parsed from XML, so renaming one breaks stored
		/// values.
		/// </summary>
		public enum BarWidthType
		{
			UNKNOWN     = -1,
			TIME_AND_SALES,
			EQUITICK,
			EQUIVOL,
			MINUTE,
			DAILY,
			WEEKLY,
			MONTHLY,
			QUARTERLY,
			YEARLY,
			POINT_AND_FIGURE,
			RENKO,
			KAGI,
			LINEBREAK
		}
		/// <summary>
		/// Defines all of the supported Point and Figure methods
		/// </summary>
		public enum PointAndFigureMethod
		{
			/// <summary>
			/// These values 0 to 2 index pfMethods, whose length is MAX_PF_METHODS.
			/// </summary>
			STANDARD = 0,
			ORIGINAL = 1,
			DAILY    = 2
		};
		/// <summary>
		/// Read by the parameterless constructor and by the ReadXml fallback; SetDefaultBarWidth
		/// replaces them.
		/// </summary>
		private static BarWidthType DefaultBarWidthType = BarWidthType.DAILY;
		private static int DefaultBarWidth = 1;
		/// <summary>
		/// Stays all null until BuildLocalizedDescriptors fills slots 0 to 12.
		/// </summary>
		private static BarWidthObject[] barWidthObjects = new BarWidthObject[13];
		/// <summary>
		/// These defaults are copied into an instance when it is constructed, so changing them
		/// later leaves existing values as they were.
		/// </summary>
		public static PointAndFigureMethod DefaultPFMethod = PointAndFigureMethod.STANDARD;
		public static decimal DefaultBoxSize = 0.01M;
		public static int DefaultReversal = 1;
		private static PointAndFigureObject[] pfMethods = new PointAndFigureObject[3];

		/// <summary>
		/// Built through the (type, width) constructor, so their widths pass through roundBarWidth,
		/// and the two zero-width instances get allowTicksInMinute set. Each is one shared object,
		/// so a change through the internal AllowTicksInMinute setter is seen by every holder.
		/// </summary>
		public static BarWidthVal TimeAndSalesBarWidth = new BarWidthVal(BarWidthType.TIME_AND_SALES, 0);
		public static BarWidthVal ZeroMinuteBarWidth = new BarWidthVal(BarWidthType.MINUTE, 0);
		public static BarWidthVal OneMinuteBarWidth = new BarWidthVal(BarWidthType.MINUTE, 1);
		public static BarWidthVal FiveMinuteBarWidth = new BarWidthVal(BarWidthType.MINUTE, 5);
		public static BarWidthVal FifteenMinuteBarWidth = new BarWidthVal(BarWidthType.MINUTE, 15);
		public static BarWidthVal DailyBarWidth = new BarWidthVal(BarWidthType.DAILY, 1);

		public const int MAX_BAR_WIDTH_TYPES = 13;
		public const int MAX_PF_METHODS = 3;

		/// <summary>
		/// barWidth is compared and hashed only for time, tick and volume types; pfMethod,
		/// pfBoxSize and pfReversal only for the price-based types.
		/// </summary>
		private int barWidth;
		/// <summary>
		/// Derived from type and width in the constructor and in ReadXml; it is neither serialized
		/// nor part of Equals.
		/// </summary>
		private bool allowTicksInMinute;
		private BarWidthType barWidthType;
		private PointAndFigureMethod pfMethod;
		private decimal pfBoxSize;
		private int pfReversal;
		/// <summary>
		/// Stays 0 unless set by the five-argument constructor or read from XML for a RENKO value.
		/// </summary>
		private int openPercent;

		/// <summary>
		/// Sets the DefaultBarWidth values. This changes the behavior of
		/// the paramaterless constructor, which is mostly used for hashing and comparing
		/// min/max values, etc.
		/// </summary>
		/// <param name="bwType">new default bar width type</param>
		/// <param name="bw">new default bar width</param>
		public static void SetDefaultBarWidth(BarWidthType bwType, int bw)
		{
			// No check is made here. A default of LINEBREAK or UNKNOWN makes the parameterless
			// constructor throw, because roundBarWidth has no case for either.
			DefaultBarWidthType = bwType;
			DefaultBarWidth = bw;
		}
		/// <summary>
		/// Gets the display name of a child interval type. <p>
		/// Types are: TIME_AND_SALES, MINUTE, EQUITICK, EQUIVOL, DAILY, WEEKLY, MONTHLY,
		/// QUARTERLY, YEARLY, POINT_AND_FIGURE
		/// </summary>
		/// <param name="bwType">child interval</param>
		/// <returns>display name</returns>
		public static string DisplayName(BarWidthType bwType)
		{
			// Entries are null before BuildLocalizedDescriptors runs, which gives a
			// NullReferenceException; UNKNOWN casts to -1 and gives an IndexOutOfRangeException.
			return barWidthObjects[(int)bwType].DisplayName;
		}
		/// <summary>
		/// Returns the live static array, so callers share it and can replace its entries.
		/// </summary>
		public static BarWidthObject[] BarWidthObjects
		{
			get
			{
				return barWidthObjects;
			}
		}
		private static string barWidthDispName;
		public static string BarWidthDisplayName
		{
			get
			{
				return barWidthDispName;
			}
		}
		/// <summary>
		/// Builds all of the localized descriptors for the Equations GUI.
		/// </summary>
		internal static void BuildLocalizedDescriptors()
		{
			BarWidthType[] bwTypeArray = (BarWidthType[])EnumHelper.GetValues(typeof(BarWidthType));
			foreach (BarWidthType bwType in bwTypeArray)
			{
				// Resource keys are built from enum names, e.g. MINUTE gives
				// "BarWidth.MINUTE.DisplayName".
				string dispName     = CoreMain.GetLocalizedString("BarWidth." + bwType.ToString() + ".DisplayName");
				string unitName     = CoreMain.GetLocalizedString("BarWidth." + bwType.ToString() + ".UnitName");
				int min;
				int max;
				switch (bwType)
				{
					// UNKNOWN has no slot, since -1 is not a valid index, so it gets no
					// descriptor.
					case BarWidthType.UNKNOWN:
						continue;
					case BarWidthType.MINUTE:
						min	= MIN_MINUTES;
						max = MAX_MINUTES;
						break;
					case BarWidthType.DAILY:
						min	= MIN_DAILY;
						max	= MAX_DAILY;
						break;
					case BarWidthType.WEEKLY:
						min	= MIN_WEEKLY;
						max	= MAX_WEEKLY;
						break;
					case BarWidthType.MONTHLY:
						min	= MIN_MONTHLY;
						max	= MAX_MONTHLY;
						break;
					case BarWidthType.QUARTERLY:
						min	= MIN_QUARTERLY;
						max	= MAX_QUARTERLY;
						break;
					case BarWidthType.YEARLY:
						min	= MIN_YEARLY;
						max	= MAX_YEARLY;
						break;
					case BarWidthType.EQUITICK:
						min	= MIN_EQUITICK;
						max = MAX_EQUITICK;
						break;
					case BarWidthType.EQUIVOL:
						min	= MIN_EQUIVOL;
						max = MAX_EQUIVOL;
						break;
					case BarWidthType.POINT_AND_FIGURE:
					{
						min	= MIN_POINT_AND_FIGURE;
						max = MAX_POINT_AND_FIGURE;
						break;
					}
					// RENKO and KAGI both get the range 0 to 1, the same range roundBarWidth
					// clamps these types to.
					case BarWidthType.RENKO:
					case BarWidthType.KAGI:
					{
						min	= MIN_RENKO;
						max = MAX_POINT_AND_FIGURE;
						break;
					}
					case BarWidthType.TIME_AND_SALES:
						min	= MIN_TIME_AND_SALES;
						max = MAX_TIME_AND_SALES;
						break;
					// Only LINEBREAK reaches this case, giving it a range of 0 to 0.
					default:
						min	= 0;
						max = 0;
						break;
				}
				// Stored by int value, so calling this method again replaces entries instead of
				// adding to them.
				barWidthObjects[(int)bwType] = new BarWidthObject(bwType, min, max, dispName, unitName);
			}
			barWidthDispName = CoreMain.GetLocalizedString("BarWidth.DisplayName");
			PointAndFigureMethod[] pfMethodArray = (PointAndFigureMethod[])EnumHelper.GetValues(typeof(PointAndFigureMethod));
			foreach (PointAndFigureMethod pfMethod in pfMethodArray)
			{
				string pfMethodDispName = CoreMain.GetLocalizedString("PointAndFigureMethod." + pfMethod.ToString() + ".DisplayName");
				// Stored at the method's int value (0 to 2), e.g. ORIGINAL in slot 1.
				pfMethods[(int)pfMethod] = new PointAndFigureObject(pfMethod, pfMethodDispName);
			}
			methodDispName = CoreMain.GetLocalizedString("PointAndFigure.Method.DisplayName");
			boxSizeDispName = CoreMain.GetLocalizedString("PointAndFigure.BoxSize.DisplayName");
			reversalDispName = CoreMain.GetLocalizedString("PointAndFigure.Reversal.DisplayName");
		}
		public static PointAndFigureObject[] PointAndFigureMethods
		{
			get
			{
				return pfMethods;
			}
		}
		private static string methodDispName;
		public static string PFMethodDisplayName
		{
			get
			{
				return methodDispName;
			}
		}
		private static string boxSizeDispName;
		public static string PFBoxSizeDisplayName
		{
			get
			{
				return boxSizeDispName;
			}
		}
		private static string reversalDispName;
		public static string PFReversalDisplayName
		{
			get
			{
				return reversalDispName;
			}
		}
		/// <summary>
		/// These ranges feed both the descriptors and roundBarWidth. MAX_MINUTES is 1439, one less
		/// than the 24 * 60 = 1440 minutes of a day.
		/// </summary>
		public const int MIN_TIME_AND_SALES = 0;
		public const int MAX_TIME_AND_SALES = 0;
		public const int MIN_MINUTES = 0;
		public const int MAX_MINUTES = 1439;
		public const int MIN_DAILY = 1;
		public const int MAX_DAILY = 31;
		public const int MIN_WEEKLY = 1;
		public const int MAX_WEEKLY = 4;
		public const int MIN_MONTHLY = 1;
		public const int MAX_MONTHLY = 11;
		public const int MIN_QUARTERLY = 1;
		public const int MAX_QUARTERLY = 3;
		public const int MIN_YEARLY = 1;
		public const int MAX_YEARLY = 1;
		public const int MIN_EQUITICK = 1;
		public const int MAX_EQUITICK = 15000;
		public const int MIN_EQUIVOL = 1;
		public const int MAX_EQUIVOL = 1000000;
		public const int MIN_POINT_AND_FIGURE = 0;
		public const int MAX_POINT_AND_FIGURE = 1;
		public const int MIN_RENKO = 0;
		public const int MAX_RENKO = 2;
		/// <summary>
		/// Constructor for creating a Point and Figure bar width value
		/// </summary>
		/// <param name="pfMethod">Method used to draw Point and Figure bar</param>
		/// <param name="pfBoxSize">Box size used to draw Point and Figure bar</param>
		/// <param name="pfReversal">Reversal boxes required to draw Point and Figure bar</param>
		public BarWidthVal(PointAndFigureMethod pfMethod, decimal pfBoxSize, int pfReversal)
		{
			// barWidth and openPercent stay 0 here, and no clamping is done.
			if (pfBoxSize <= 0)
			{
				throw new ArgumentException("Box size must be greater than zero", "pfBoxSize");
			}
			if (pfReversal <= 0)
			{
				throw new ArgumentException("Reversal must be greater than zero", "pfReversal");
			}
			this.pfMethod = pfMethod;
			this.pfBoxSize = pfBoxSize;
			this.pfReversal = pfReversal;
			this.barWidthType = BarWidthType.POINT_AND_FIGURE;
		}

		/// <summary>
		/// The type is not checked, so any type is accepted. For a time-based type, Equals then
		/// compares barWidth, which this constructor leaves at 0.
		/// </summary>
		public BarWidthVal(BarWidthType type, PointAndFigureMethod method, decimal boxSize, int reversal, int open)
		{
			if (boxSize <= 0)
			{
				throw new ArgumentException("Box size must be greater than zero", "boxSize");
			}
			if (reversal <= 0)
			{
				throw new ArgumentException("Reversal percent must be greater than zero", "reversal");
			}
			if (open <= 0)
			{
				throw new ArgumentException("Open percent must be greater than zero", "open");
			}
			pfMethod = method;
			pfBoxSize = boxSize;
			pfReversal = reversal;
			openPercent = open;
			barWidthType = type;
		}

		/// <summary>
		/// The box size is DefaultBoxSize as it stands when this runs, and openPercent stays 0.
		/// </summary>
		public BarWidthVal(BarWidthType type, PointAndFigureMethod method, int reversal)
		{
			if (reversal <= 0)
			{
				throw new ArgumentException("Reversal must be greater than zero", "reversal");
			}
			pfMethod = method;
			pfReversal = reversal;
			pfBoxSize = BarWidthVal.DefaultBoxSize;
			barWidthType = type;
		}

		/// <summary>
		/// Gets the method used to draw Point and Figure bars
		/// </summary>
		public PointAndFigureMethod PFMethod
		{
			get
			{
				return pfMethod;
			}
		}
		/// <summary>
		/// Gets the box size used to draw Point and Figure bars
		/// </summary>
		public decimal PFBoxSize
		{
			get
			{
				return pfBoxSize;
			}
		}
		/// <summary>
		/// Gets the number of reversal boxes required to create new Point and Figure columns
		/// </summary>
		public int PFReversal
		{
			get
			{
				return pfReversal;
			}
		}

		public int OpenPercent
		{
			get
			{
				return openPercent;
			}
		}

		/// <summary>
		/// XmlSerializer needs a parameterless constructor to create the object before it calls
		/// ReadXml.
		/// </summary>
		public BarWidthVal() : this(DefaultBarWidthType, DefaultBarWidth)
		{
		}
		/// <summary>
		/// Constructor for creating a bar interval value. Note that 0 <code>minutes</code> is the same
		/// as calling <code>BarInterval(BarIntervalType.MINUTE)</code>.
		/// </summary>
		/// <param name="barWidthType">BarWidthType to use</param>
		/// <param name="barWidth">width of type to use</param>
		public BarWidthVal(BarWidthType barWidthType, int barWidth)
		{
			// Steps run in this order: store, clamp, then set the tick flag. For example, (DAILY,
			// 45) is stored as 31 and (MINUTE, -10) as 0.
			this.barWidthType = barWidthType;
			this.barWidth = barWidth;
			roundBarWidth();
			// A width passed as 0 for MINUTE or TIME_AND_SALES marks the value as sized ticks.
			if (barWidth == 0)
			{
				// Zero mins == Sized Ticks
				if (barWidthType == BarWidthType.MINUTE || barWidthType == BarWidthType.TIME_AND_SALES)
				{
					allowTicksInMinute = true;
				}
			}
			// Price-based types take the current static P&F defaults; barWidth keeps its clamped
			// value.
			if (barWidthType == BarWidthType.POINT_AND_FIGURE || barWidthType == BarWidthType.RENKO || barWidthType == BarWidthType.KAGI || barWidthType == BarWidthType.LINEBREAK)
			{
				pfMethod = DefaultPFMethod;
				pfBoxSize = DefaultBoxSize;
				pfReversal = DefaultReversal;
			}
		}
		/// <summary>
		/// Compares this BarWIdthValue to another by comparing their <code>BarWidthType</code>
		/// and their <code>Width</code> values.
		/// </summary>
		/// <param name="obj">BarWidthValue to compare with</param>
		/// <returns><code>true</code> if BarWidthValues are the same</returns>
		public override bool Equals(Object obj)
		{
			BarWidthVal o = obj as BarWidthVal;
			// Different types are never equal, even when their widths match.
			if (o != null && o.barWidthType == barWidthType)
			{
				if (barWidthType == BarWidthType.POINT_AND_FIGURE || barWidthType == BarWidthType.RENKO || barWidthType == BarWidthType.KAGI || barWidthType == BarWidthType.LINEBREAK)
				{
					// barWidth and openPercent are ignored, so two RENKO values that differ only
					// in openPercent compare equal.
					return o.pfMethod == pfMethod && o.pfBoxSize == pfBoxSize && o.PFReversal == PFReversal;
				}
				else
				{
					return o.barWidth == barWidth;
				}
			}
			return false;
		}

		internal bool AllowTicksInMinute
		{
			get
			{
				return allowTicksInMinute;
			}
			set
			{
				allowTicksInMinute = value;
			}
		}

		public override int GetHashCode()
		{
			if (barWidthType == BarWidthType.POINT_AND_FIGURE || barWidthType == BarWidthType.RENKO || barWidthType == BarWidthType.KAGI || barWidthType == BarWidthType.LINEBREAK)
			{
				// Uses the same fields as Equals, so equal values hash alike.
				return ((((int)barWidthType * 31) + (int)pfMethod) * 31 + pfBoxSize.GetHashCode()) * 31 + pfReversal;
			}
			// For example, (MINUTE, 5) hashes to 3 * 31 + 5 = 98.
			return ((int)barWidthType * 31) + barWidth;
		}
		/// <summary>
		/// Prints out the values of this BarWidthValue
		/// </summary>
		/// <returns>String representing child interval information</returns>
		public override string ToString()
		{
			if (barWidthType == BarWidthType.POINT_AND_FIGURE || barWidthType == BarWidthType.RENKO || barWidthType == BarWidthType.KAGI || barWidthType == BarWidthType.LINEBREAK)
			{
				// Gives e.g. "RENKO, Method:STANDARD, boxSize:0.01, Reversal:1".
				return barWidthType.ToString() + ", Method:" + pfMethod.ToString() + ", boxSize:" + pfBoxSize.ToString() + ", Reversal:" + PFReversal.ToString();
			}
			else
			{
				// Gives e.g. "5 MINUTE".
				return barWidth.ToString() + " " + barWidthType.ToString();
			}
		}

		/// <summary>
		/// Gets the width of the child interval
		/// </summary>
		public int BarWidth
		{
			get
			{
				return barWidth;
			}
		}
		/// <summary>
		/// Gets the field <code>barIntervalType</code>
		/// </summary>
		public BarWidthType WidthType
		{
			get
			{
				return barWidthType;
			}
		}
		/// <summary>
		/// Returns true of the interval is greater than zero and an even multiple of the base interval
		/// </summary>
		/// <param name="interval">base interval</param>
		/// <returns>true if this interval is even multiple of base interval</returns>
		public bool IsMultiple(int interval)
		{
			// For example, width 15 with interval 5 gives true, and width 15 with interval 4 gives
			// false. A width or interval of 0 or below always gives false, which also avoids a
			// modulo by zero.
			return (barWidth > 0 && interval > 0 && (barWidth % interval == 0));
		}

		public bool IsZeroMinute
		{
			get
			{
				// Tick, volume and time-and-sales types count whatever their width; MINUTE counts
				// only at width 0.
				return (WidthType == BarWidthType.MINUTE && BarWidth == 0) ||
							 WidthType == BarWidthType.TIME_AND_SALES ||
					     WidthType == BarWidthType.EQUITICK ||
							  WidthType == BarWidthType.EQUIVOL;
			}
		}

		public bool IsPointAndFigure
		{
			get
			{
				return WidthType == BarWidthType.POINT_AND_FIGURE;
			}
		}

		public bool IsRenko
		{
			get
			{
				return WidthType == BarWidthType.RENKO;
			}
		}

		public bool IsKagi
		{
			get
			{
				return WidthType == BarWidthType.KAGI;
			}
		}

		public bool IsLineBreak
		{
			get
			{
				return WidthType == BarWidthType.LINEBREAK;
			}
		}

		public bool IsPriceBased
		{
			get
			{
				return (IsPointAndFigure || IsRenko || IsKagi || IsLineBreak);
			}
		}

		public bool IsTimeBased
		{
			get
			{
				// Time-and-sales, tick and volume types count as time-based here too.
				return !IsPriceBased;
			}
		}

		public bool IsIntraDay
		{
			get
			{
				// A zero-width MINUTE (sized ticks) is not counted as intraday.
				return WidthType == BarWidthType.MINUTE && BarWidth > 0;
			}
		}

		public bool isDaily
		{
			get
			{
				// LINEBREAK is not included, even with the DAILY method.
				return (WidthType == BarWidthType.DAILY
					|| WidthType == BarWidthType.WEEKLY
					|| WidthType == BarWidthType.MONTHLY
					|| WidthType == BarWidthType.QUARTERLY
					|| WidthType == BarWidthType.YEARLY
					|| (WidthType == BarWidthType.POINT_AND_FIGURE && pfMethod == PointAndFigureMethod.DAILY)
					|| (WidthType == BarWidthType.RENKO && pfMethod == PointAndFigureMethod.DAILY)
					|| (WidthType == BarWidthType.KAGI && pfMethod == PointAndFigureMethod.DAILY));
			}
		}

		public TimeSpan TimeSpan
		{
			get
			{
				// Calendar units are fixed approximations: WEEKLY 2 gives 14 days, MONTHLY 3 gives
				// 90 days, QUARTERLY uses 91 days and YEARLY 365. Any other type, and MINUTE 0,
				// give TimeSpan.Zero.
				switch (barWidthType)
				{
					case BarWidthType.MINUTE:
						// Arguments are hours, minutes, seconds; the largest width, 1439, gives
						// 23:59:00.
						return new TimeSpan(0, barWidth, 0);
					case BarWidthType.DAILY:
						return new TimeSpan(barWidth, 0, 0, 0);
					case BarWidthType.WEEKLY:
						return new TimeSpan(barWidth * 7, 0, 0, 0);
					case BarWidthType.MONTHLY:
						return new TimeSpan(barWidth * 30, 0, 0, 0);
					case BarWidthType.QUARTERLY:
						return new TimeSpan(barWidth * 91, 0, 0, 0);
					case BarWidthType.YEARLY:
						return new TimeSpan(barWidth * 365, 0, 0, 0);
					default:
						return TimeSpan.Zero;
				}
			}
		}
		/// <summary>
		/// Rounds the barWidth to correct values
		/// </summary>
		private void roundBarWidth()
		{
			// Values below the range minimum are raised to it and values above the maximum are cut
			// to it.
			switch (barWidthType)
			{
				// Always ends at 0, whatever width was passed.
				case BarWidthType.TIME_AND_SALES:
					if (barWidth < 0)
					{
						barWidth = 0;
					}
					if (barWidth > 0)
					{
						barWidth = 0;
					}
					break;

				case BarWidthType.EQUITICK:
					if (barWidth < 1)
					{
						barWidth = 1;
					}
					if (barWidth > MAX_EQUITICK)
					{
						barWidth = MAX_EQUITICK;
					}
					break;

				case BarWidthType.EQUIVOL:
					if(barWidth < 1)
					{
						barWidth = 1;
					}
					if(barWidth > MAX_EQUIVOL)
					{
						barWidth = MAX_EQUIVOL;
					}
					break;
				case BarWidthType.MINUTE:
					if (barWidth < 0)
					{
						barWidth = 0;
					}
					if (barWidth > MAX_MINUTES)
					{
						barWidth = MAX_MINUTES;
					}
					break;

				case BarWidthType.DAILY:
					if (barWidth < 1)
					{
						barWidth = 1;
					}
					if (barWidth > MAX_DAILY)
					{
						barWidth = MAX_DAILY;
					}
					break;

				case BarWidthType.WEEKLY:
					if (barWidth < 1)
					{
						barWidth = 1;
					}
					if (barWidth > MAX_WEEKLY)
					{
						barWidth = MAX_WEEKLY;
					}
					break;

				case BarWidthType.MONTHLY:
					if (barWidth < 1)
					{
						barWidth = 1;
					}
					if (barWidth > MAX_MONTHLY)
					{
						barWidth = MAX_MONTHLY;
					}
					break;

				case BarWidthType.QUARTERLY:
					if (barWidth < 1)
					{
						barWidth = 1;
					}
					if (barWidth > MAX_QUARTERLY)
					{
						barWidth = MAX_QUARTERLY;
					}
					break;

				case BarWidthType.YEARLY:
					if (barWidth < 1)
					{
						barWidth = 1;
					}
					if (barWidth > MAX_YEARLY)
					{
						barWidth = MAX_YEARLY;
					}
					break;
				// These types keep a width of 0 or 1.
				case BarWidthType.POINT_AND_FIGURE:
				case BarWidthType.RENKO:
				case BarWidthType.KAGI:
					if (barWidth < 0)
					{
						barWidth = 0;
					}
					if (barWidth > 1)
					{
						barWidth = 1;
					}
					break;
				// LINEBREAK and UNKNOWN land here, so the (type, width) constructor throws for
				// them; LINEBREAK values come only from the other constructors or from ReadXml.
				default:
					throw new Exception("Unsupported bar width:" + barWidthType.ToString());
			}
		}

		#region IXmlSerializable implementation

		public XmlSchema GetSchema()
		{
			// Returning null is what the IXmlSerializable contract expects from GetSchema.
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			try
			{
				// Read steps past the wrapper start element. The five elements are then read by
				// position in WriteXml's order, and their names are not checked.
				reader.Read();
				barWidth = reader.ReadElementContentAsInt();
				string widthType = reader.ReadElementContentAsString();
				string pfType = reader.ReadElementContentAsString();
				pfBoxSize = reader.ReadElementContentAsDecimal();
				pfReversal = reader.ReadElementContentAsInt();
				// Both enums are parsed by name, as WriteXml writes them with ToString.
				barWidthType = (BarWidthType)Enum.Parse(typeof(BarWidthType), widthType);
				pfMethod = (PointAndFigureMethod)Enum.Parse(typeof(PointAndFigureMethod), pfType);
				// OpenPercent is present only for RENKO, mirroring WriteXml.
				if (barWidthType == BarWidthType.RENKO)
				{
					openPercent = reader.ReadElementContentAsInt();
				}
				reader.ReadEndElement();
			}
			catch
			{
				// Only width and type are reset. Fields read before the failure, such as
				// pfBoxSize, keep what was read. Widths read from XML are never clamped by
				// roundBarWidth.
				barWidth = DefaultBarWidth;
				barWidthType = DefaultBarWidthType;
			}
			// The flag is recomputed because it is not written to XML.
			if (barWidth == 0)
			{
				// Zero mins == Sized Ticks
				if (barWidthType == BarWidthType.MINUTE || barWidthType == BarWidthType.TIME_AND_SALES)
				{
					allowTicksInMinute = true;
				}
			}

		}

		public void WriteXml(XmlWriter writer)
		{
			// The element order must match the sequence ReadXml reads.
			writer.WriteElementString("BarWidth", barWidth.ToString());
			writer.WriteElementString("BarWidthType", barWidthType.ToString());
			writer.WriteElementString("PFMethod", pfMethod.ToString());
			// XmlConvert writes the decimal in culture-invariant form, which
			// ReadElementContentAsDecimal parses back.
			writer.WriteElementString("PFBoxSize", XmlConvert.ToString(pfBoxSize));
			writer.WriteElementString("PFReversal", pfReversal.ToString());
			if (barWidthType == BarWidthType.RENKO)
			{
				writer.WriteElementString("OpenPercent", openPercent.ToString());
			}
		}

		#endregion
	}
}
