/*
 * Holds a chart bar width as a type plus a count, or, for the point-and-figure type, as a method,
 * box size and reversal. It also carries the static tables of allowed ranges per type. The
 * type-and-count constructor clamps the count into the type's MIN_/MAX_ range through
 * roundBarWidth, then sets the tick flag or the point-and-figure defaults. Equals, GetHashCode and
 * ToString branch on the type in the same way: they use the point-and-figure fields for that type
 * and the count for all others. BuildLocalizedDescriptors must run before DisplayName is used,
 * because it fills the shared descriptor array that the lookup indexes, and ReadXml reads back the
 * five elements WriteXml writes, in the same order.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using AM.SelreVel.Core.API.Util;

namespace AM.SelreVel.Core.API.TSC
{
	/// <summary>
	/// Summary description for BarWidthValue.
	/// </summary>
	[Serializable]
	public class BarWidthVal : IXmlSerializable
	{
		// Bar Width Start values

		public const BarWidthType DefaultBarWidthType = BarWidthType.MINUTE;
		/// <summary>
		/// Sizes the descriptor array and must equal the number of BarWidthType members, because
		/// each descriptor is stored at its member's integer value.
		/// </summary>
		public const int MAX_BAR_WIDTH_TYPES = 10;

		public enum BarWidthType
		{
			TIME_AND_SALES,
			EQUITICK,
			EQUIVOL,
			MINUTE,
			DAILY,
			WEEKLY,
			MONTHLY,
			QUARTERLY,
			YEARLY,
			POINT_AND_FIGURE
		}


		/// <summary>
		/// Indexed by (int)BarWidthType; every slot stays null until BuildLocalizedDescriptors
		/// fills it.
		/// </summary>
		private static BarWidthObject[] barWidthObjects = new BarWidthObject[MAX_BAR_WIDTH_TYPES];


		public const int DefaultBarWidth = 15;

		/// <summary>
		/// Inclusive MIN_/MAX_ pairs per type, used by roundBarWidth to clamp and by
		/// BuildLocalizedDescriptors to publish each range; TIME_AND_SALES allows only 0, and
		/// MINUTE spans 0 to 1439.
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


		private int barWidth;
		/// <summary>
		/// Set for a zero-width MINUTE or TIME_AND_SALES value by the constructor and by ReadXml;
		/// it takes no part in Equals, GetHashCode or the XML form.
		/// </summary>
		private bool allowTicksInMinute = false;
		private BarWidthType barWidthType;
		public static string DisplayName(BarWidthType bwType)
		{
			// Throws NullReferenceException if BuildLocalizedDescriptors has not yet filled this
			// slot.
			return barWidthObjects[(int) bwType].DisplayName;
		}
		public static BarWidthObject[] BarWidthObjects
		{
			get{ return barWidthObjects;}
		}
		public static string BarWidthDisplayName
		{
			get { return barWidthDispName;}
		}
		//} Bar Width End values

		#region Bar Width Helpers BEGIN

        private static string barWidthDispName;

		/// <summary>
		/// Builds localized array for barwidth options based on current culture.
		/// </summary>
		/// <remarks>Should be called from BuildLocalizedStrings()</remarks>
		internal static void BuildLocalizedDescriptors()
		{
			int min, max;
			// Use the same order as Enumeration.
			foreach (BarWidthType type in EnumHelper.GetValues(typeof(BarWidthType)))
			{
				switch(type)
				{
					case BarWidthType.MINUTE:
						min = MIN_MINUTES;
						max = MAX_MINUTES;
						break;
					case BarWidthType.DAILY:
						min = MIN_DAILY;
						max = MAX_DAILY;
						break;
					case BarWidthType.WEEKLY:
						min=MIN_WEEKLY;
						max=MAX_WEEKLY;
						break;
					case BarWidthType.MONTHLY:
						min=MIN_MONTHLY;
						max=MAX_MONTHLY;
						break;
					case BarWidthType.QUARTERLY:
						min=MIN_QUARTERLY;
						max=MAX_QUARTERLY;
						break;
					case BarWidthType.YEARLY:
						min=MIN_YEARLY;
						max=MAX_YEARLY;
						break;
					case BarWidthType.EQUITICK:
						min=MIN_EQUITICK;
						max=MAX_EQUITICK;
						break;
					case BarWidthType.EQUIVOL:
						min=MIN_EQUIVOL;
						max=MAX_EQUIVOL;
						break;
					case BarWidthType.POINT_AND_FIGURE:
						min=MIN_POINT_AND_FIGURE;
						max=MAX_POINT_AND_FIGURE;
						break;
					case BarWidthType.TIME_AND_SALES:
						min=MIN_TIME_AND_SALES;
						max=MAX_TIME_AND_SALES;
						break;
					default:
						min=0;
						max=0;
						break;
				}
				// Storing at the member's integer value keeps BarWidthObjects and DisplayName
				// aligned with the enum order, whatever order the loop visits the members in.
				barWidthObjects[(int) type] = new BarWidthObject(type, min, max, "XXXX", "YYYY");
			}
		}
		#endregion Bar Width Helpers END

		// Point & Figure Values Start {

		public enum PointAndFigureMethod
		{
			STANDARD,
			ORIGINAL,
			DAILY
		}
		/// <summary>
		/// Must equal the three PointAndFigureMethod members, since it sizes pfMethods.
		/// </summary>
		public const int MAX_PF_METHODS = 3;
        private static string methodDispName;
		private PointAndFigureMethod pfMethod;
		private static string boxSizeDispName;
		private decimal pfBoxSize;
		private static string reversalDispName;
		private int pfReversal;

		/// <summary>
		/// These writable statics are read by the type-and-count constructor for POINT_AND_FIGURE,
		/// so changing them affects only values built afterwards.
		/// </summary>
		public static PointAndFigureMethod DefaultPFMethod = PointAndFigureMethod.STANDARD;
		public static decimal DefaultBoxSize = 0.01M;
		public static int DefaultReversal = 1;
		private static PointAndFigureObject[] pfMethods = new PointAndFigureObject[MAX_PF_METHODS];

		//} Point & Figure Values End

		// TimeAndSales, ZeroMinute, OneMinute, FiveMinute FifteenMinute DailyBarWidth {
		public static BarWidthVal TimeAndSalesBarWidth = 		new BarWidthVal(BarWidthType.TIME_AND_SALES, 0);
		/// <summary>
		/// Like TimeAndSalesBarWidth, this width-0 instance has allowTicksInMinute set by the
		/// constructor; the instances after it do not.
		/// </summary>
		public static BarWidthVal ZeroMinuteBarWidth =			new BarWidthVal(BarWidthType.MINUTE, 0);
		public static BarWidthVal OneMinuteBarWidth = 			new BarWidthVal(BarWidthType.MINUTE, 1);
		public static BarWidthVal FiveMinuteBarWidth = 			new BarWidthVal(BarWidthType.MINUTE, 5);
		public static BarWidthVal FifteenMinuteBarWidth =		new BarWidthVal(BarWidthType.MINUTE, 15);
		public static BarWidthVal DailyBarWidth = 				new BarWidthVal(BarWidthType.DAILY, 1);
		public static BarWidthVal XMinuteBarWidth = 			new BarWidthVal(BarWidthType.MINUTE, 1);


		// } TimeAndSales, ZeroMinute, OneMinute, FiveMinute FifteenMinute DailyBarWidth
		
		#region Point and Figure Helpers BEGIN
		public static PointAndFigureObject[] PointAndFigureMethods
		{ 
			get{ return pfMethods;}
		}
		public static  string PFMethodDisplayName
		{
			get { return methodDispName;}
		}
		public static string PFBoxSizeDisplayName
		{
			get { return boxSizeDispName;}
		}
		public static string PFReversalDisplayName
		{
			get { return reversalDispName;}
		}
		/// <summary>
		/// Rejects a zero or negative box size or reversal; barWidth stays at 0 and
		/// allowTicksInMinute stays false, and neither is read by Equals or GetHashCode for this
		/// type.
		/// </summary>
		public BarWidthVal(PointAndFigureMethod pfMethod, decimal pfBoxSize, int pfReversal)
		{
			if (pfBoxSize <= 0.0M) 
				throw new ArgumentException("Box size must be greater than zero", nameof(pfBoxSize));
			if (pfReversal <= 0) 
				throw new ArgumentException("Reversal must be greater than zero", nameof(pfReversal));
			this.pfMethod = pfMethod;
			this.pfBoxSize = pfBoxSize;
			this.pfReversal = pfReversal;
			this.barWidthType = BarWidthType.POINT_AND_FIGURE;
		}
		public PointAndFigureMethod PFMethod
		{
			get{return pfMethod;}
		}
		public decimal PFBoxSize
		{
			get{return pfBoxSize;}
		}
		public int PFReversal
		{
			get{return pfReversal;}
		}
		//} Point & Figure End values
		#endregion Point and Figure Helpers END


     

        #region BarWidthValue Constructors
		public BarWidthVal() : this(BarWidthType.MINUTE, DefaultBarWidth)
		{
		}
		public BarWidthVal(BarWidthType barWidthType, int barWidth)
		{
			this.barWidthType = barWidthType;
			this.barWidth = barWidth;
			// Clamps the stored count: MINUTE with 2000 becomes 1439, and DAILY with 0 becomes 1;
			// an enum value without a case throws.
			roundBarWidth();

			// This test reads the parameter, which shadows the field, not the clamped count, so
			// MINUTE with -5 stores 0 but leaves the flag false.
			if (barWidth == 0 && (barWidthType == BarWidthType.MINUTE || barWidthType == BarWidthType.TIME_AND_SALES))
			{
				allowTicksInMinute = true;
			}
			else if (barWidthType == BarWidthType.POINT_AND_FIGURE)
			{
				// Point-and-figure values built this way get the current static defaults:
				// STANDARD, box size 0.01 and reversal 1.
				pfMethod = DefaultPFMethod;
				pfBoxSize = DefaultBoxSize;
				pfReversal = DefaultReversal;
			}
		}
		#endregion BarWidthValue Constructors

		#region Overrides {
		public override bool Equals(Object obj)
		{
			BarWidthVal compareVal = obj as BarWidthVal;
			if(compareVal != null && compareVal.barWidthType == barWidthType)
			{
				// For point-and-figure the count is ignored and the method, box size and reversal
				// must all match; for every other type only the clamped count is compared.
				if (barWidthType == BarWidthType.POINT_AND_FIGURE)
				{
					return (compareVal.pfMethod == pfMethod && compareVal.pfBoxSize == pfBoxSize && compareVal.PFReversal==PFReversal);
				}
				else
					return compareVal.barWidth == barWidth;
			}
			else
				return false;

		}

		/// <summary>
		/// The internal setter lets code in this assembly change the flag on any instance,
		/// including the shared static ones.
		/// </summary>
		internal bool AllowTicksInMinute
		{
			set 
			{
				allowTicksInMinute = value;
			}
			get 
			{
				return allowTicksInMinute; 
			}
		}

		/// <summary>
		/// Hashes the same fields that Equals compares, so equal values give equal hash codes.
		/// </summary>
		public override int GetHashCode()
		{
			if (barWidthType == BarWidthType.POINT_AND_FIGURE)
				return barWidthType.GetHashCode() ^ pfMethod.GetHashCode() ^ pfBoxSize.GetHashCode() ^ pfReversal.GetHashCode();
			return barWidthType.GetHashCode() ^ barWidth.GetHashCode();
		}

		public override string  ToString()
		{
			// Gives, for example, "15 MINUTE", or "POINT_AND_FIGURE, Method:STANDARD,
			// boxSize:0.01, Reversal:1".
			if(barWidthType == BarWidthType.POINT_AND_FIGURE)
			{
				return barWidthType.ToString() + ", Method:" + pfMethod.ToString() + 
					", boxSize:" + pfBoxSize.ToString() + ", Reversal:" + PFReversal.ToString();
			}
			else
				return barWidth.ToString() + " " + barWidthType.ToString();
		}

		#endregion Overrides }

		public int BarWidth
		{
			get{ return barWidth; }
		}

		public BarWidthType WidthType
		{
			get { return barWidthType; }
		}

		public bool IsMultiple(int interval)
		{
			// True when the count divides evenly, so 15 with interval 5 is true; a zero count or a
			// non-positive interval gives false, and the interval check also avoids dividing by
			// zero.
			return (barWidth>0 && interval > 0 && barWidth % interval == 0);
		}

		public bool IsZeroMinute
		{
			get
			{ 
				// True for zero-width MINUTE, and for TIME_AND_SALES, EQUITICK and EQUIVOL at any
				// count.
				return (WidthType == BarWidthType.MINUTE && BarWidth == 0) || (WidthType == BarWidthType.TIME_AND_SALES
					|| WidthType == BarWidthType.EQUITICK || WidthType == BarWidthType.EQUIVOL);
			}
		}

		public bool IsPointAndFigure
		{
			get{ return WidthType==BarWidthType.POINT_AND_FIGURE;}
		}

		public bool IsIntraDay
		{
			// A zero-width MINUTE counts as zero-minute rather than intraday, so IsIntraDay and
			// IsZeroMinute never both hold.
			get {return WidthType==BarWidthType.MINUTE&&BarWidth>0;}
		}

		public bool isDaily
		{
			// Includes point-and-figure when its method is DAILY, even though its type is not a
			// calendar type.
			get{ return WidthType==BarWidthType.DAILY || WidthType==BarWidthType.WEEKLY 
					|| WidthType==BarWidthType.MONTHLY || WidthType==BarWidthType.QUARTERLY 
					|| WidthType==BarWidthType.YEARLY || 
					(WidthType==BarWidthType.POINT_AND_FIGURE && pfMethod == PointAndFigureMethod.DAILY);}
		}

		public TimeSpan TimeSpan 
		{
			get
			{
				// TIME_AND_SALES, EQUITICK, EQUIVOL and POINT_AND_FIGURE fall to the default and
				// give a zero span.
				switch (barWidthType)
				{
					// Calendar lengths are fixed approximations: a month is 30 days, a quarter 91
					// and a year 365, so MONTHLY 2 gives 60 days and WEEKLY 2 gives 14.
					case BarWidthType.MINUTE:	return new TimeSpan(0, barWidth, 0);
					case BarWidthType.DAILY:	return new TimeSpan(barWidth, 0, 0, 0);
					case BarWidthType.WEEKLY:	return new TimeSpan(barWidth*7, 0, 0, 0);
					case BarWidthType.MONTHLY:	return new TimeSpan(barWidth*30, 0, 0, 0);
					case BarWidthType.QUARTERLY:	return new TimeSpan(barWidth*91, 0, 0, 0);
					case BarWidthType.YEARLY: return new TimeSpan(barWidth*365, 0, 0, 0);
					default: return TimeSpan.Zero; // PF needs to be handled differently.
				}
			}
		}

		/// <summary>
		/// Each pair is inclusive and the lower bound is applied before the upper; TIME_AND_SALES
		/// turns every input into 0.
		/// </summary>
		private void roundBarWidth()
		{
			switch(barWidthType)
			{
				case BarWidthType.TIME_AND_SALES:	
					if (barWidth < 0) 
						barWidth = 0;
					if (barWidth > MAX_TIME_AND_SALES) 
						barWidth = MAX_TIME_AND_SALES;
					break;
				case BarWidthType.EQUITICK:
					if (barWidth < MIN_EQUITICK) 
						barWidth = MIN_EQUITICK;
					if (barWidth > MAX_EQUITICK) 
						barWidth = MAX_EQUITICK;
					break;
				case BarWidthType.EQUIVOL:
					if (barWidth < MIN_EQUIVOL) 
						barWidth = MIN_EQUIVOL;
					if (barWidth > MAX_EQUIVOL) 
						barWidth = MAX_EQUIVOL;
					break;
				case BarWidthType.MINUTE:
					if (barWidth < MIN_MINUTES) 
						barWidth = MIN_MINUTES;
					if (barWidth > MAX_MINUTES) 
						barWidth = MAX_MINUTES;
					break;
				case BarWidthType.DAILY:
					if (barWidth < MIN_DAILY) 
						barWidth = MIN_DAILY;
					if (barWidth > MAX_DAILY) 
						barWidth = MAX_DAILY;
					break;
				case BarWidthType.WEEKLY:
					if (barWidth < MIN_WEEKLY) 
						barWidth = MIN_WEEKLY;
					if (barWidth > MAX_WEEKLY) 
						barWidth = MAX_WEEKLY;
					break;
				case BarWidthType.MONTHLY:
					if (barWidth < MIN_MONTHLY) 
						barWidth = MIN_MONTHLY;
					if (barWidth > MAX_MONTHLY) 
						barWidth = MAX_MONTHLY;
					break;
				case BarWidthType.QUARTERLY:
					if (barWidth < MIN_QUARTERLY) 
						barWidth = MIN_QUARTERLY;
					if (barWidth > MAX_QUARTERLY) 
						barWidth = MAX_QUARTERLY;
					break;
				case BarWidthType.YEARLY:
					if (barWidth < MIN_YEARLY) 
						barWidth = MIN_YEARLY;
					if (barWidth > MAX_YEARLY) 
						barWidth = MAX_YEARLY;
					break;
				case BarWidthType.POINT_AND_FIGURE:
					if (barWidth < MIN_POINT_AND_FIGURE) 
						barWidth = MIN_POINT_AND_FIGURE;
					if (barWidth > MAX_POINT_AND_FIGURE) 
						barWidth = MAX_POINT_AND_FIGURE;
					break;
				// Reached only by a BarWidthType value outside the declared members, such as an
				// integer cast to the enum.
				default: throw new Exception("Unsupported bar width:" + barWidthType.ToString());
			}
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			// No schema is supplied, so XmlSerializer relies on ReadXml and WriteXml alone.
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// Observe that reader is already at the outer most tag.
			// It is our job to read past our end tag so the container's reader is at the
			// element that follows.
			try
			{
				// Moves from the wrapper's start tag to the first child; each ReadElementContentAs
				// call then consumes one child, so the order must match WriteXml.
				reader.Read();
				barWidth = reader.ReadElementContentAsInt();			// BarWidth
				string barWidthTypeStr = reader.ReadElementContentAsString();	// BarWidthType
				string pfMethodStr = reader.ReadElementContentAsString();		// PFMethod
				pfBoxSize = reader.ReadElementContentAsDecimal();		// PFBoxSize
				pfReversal = reader.ReadElementContentAsInt();			// PFReversal
				// The enum names are parsed case-sensitively, and only after the end tag has been
				// consumed.
				reader.ReadEndElement();
				barWidthType = (BarWidthType) Enum.Parse(typeof(BarWidthType), barWidthTypeStr, false);
				pfMethod = (PointAndFigureMethod) Enum.Parse(typeof(PointAndFigureMethod), pfMethodStr, false);
			}
			catch
			{
				// Any read or parse failure resets only the count and type, to 15 and MINUTE; the
				// point-and-figure fields keep whatever was assigned before the failure. Counts
				// read here do not pass through roundBarWidth.
				barWidth = DefaultBarWidth;
				barWidthType = DefaultBarWidthType;
			}
			// Applies the constructor's tick rule to the count as read or defaulted.
			if (barWidth == 0 && (barWidthType == BarWidthType.MINUTE || barWidthType == BarWidthType.TIME_AND_SALES))
			{
				allowTicksInMinute = true;
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("BarWidth", barWidth.ToString());
			writer.WriteElementString("BarWidthType", barWidthType.ToString());
			writer.WriteElementString("PFMethod", pfMethod.ToString());
			// XmlConvert writes the decimal in the culture-independent form that
			// ReadElementContentAsDecimal expects.
			writer.WriteElementString("PFBoxSize", XmlConvert.ToString(pfBoxSize));
			writer.WriteElementString("PFReversal", pfReversal.ToString());
		}

		#endregion
	}
}
