/*
 * Describes how instrument prices are scaled and shown: each AspenScale pairs a ScaleFactors code
 * with one or two denominators, a decimal flag, a digit count and reduce and plus flags. Named
 * static instances add themselves to a shared dictionary while the class initializes, and lookups
 * by code, by plain denominator or by display name search that dictionary. Scales also act as
 * field updates, equal when their codes match, and round-trip through XML element by element.
 * AspenScaleConverter offers the registered display names as standard values and maps a name back
 * to its scale.
 */
namespace SelreVel.Core.API.Price
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using SelreVel.Core.API.Util;

    /// <summary>
    /// Lets property editors and bindings show a scale as its display name and pick from the
    /// registered ones.
    /// </summary>
    [TypeConverter(typeof(AspenScaleConverter))]
	[Serializable]
	public sealed class AspenScale : BaseFieldUpdate, IXmlSerializable
	{
        /// <summary>
        /// Must be declared above the static instances: initializers run in text order, and each
        /// registering constructor adds to this map, so it has to exist first.
        /// </summary>
        private static IDictionary<InstEnums.ScaleFactors, AspenScale> scaleMap = 
          new Dictionary<InstEnums.ScaleFactors, AspenScale>();

        /// <summary>
        /// Uses the constructor that does not register, so the gap is absent from scaleMap and from
        /// every lookup built on it.
        /// </summary>
        public static AspenScale Gap = new AspenScale("Gap");

        /// <summary>
        /// Read by Units with the scale's ScaleFactors value as the index, so it needs an entry for
        /// every value used.
        /// </summary>
        private static int[] units_set = new int[32] 
        { 
          1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000,
          64, 128, 256, 1, 1, 64, 800, 32, 2, 4, 8, 16,
          32, 64, 128, 256, 800, 128, 256, 256, 32, 64, 128
        };

        /// <summary>
        /// Arguments are display name, first denominator, second denominator, decimal flag, digit
        /// count, reduce flag, plus flag and code; a second code already in scaleMap would make Add
        /// throw while the class initializes.
        /// </summary>
        public static AspenScale AspenScaleInteger = 
            new AspenScale("1", 1, 0, true, 0, false, false, 
                InstEnums.ScaleFactors.SCALE_INTEGER);

        public static AspenScale AspenScaleDecimal1 =
            new AspenScale("0.1", 10, 0, true, 1, false, false, 
                InstEnums.ScaleFactors.SCALE_1_DECIMAL);

        public static AspenScale AspenScaleDecimal2 =
            new AspenScale("0.01", 100, 0, true, 2, false, false, 
                InstEnums.ScaleFactors.SCALE_2_DECIMAL);

        public static AspenScale AspenScaleDecimal3 =
            new AspenScale("0.001", 1000, 0, true, 3, false, false, 
                InstEnums.ScaleFactors.SCALE_3_DECIMAL);

        public static AspenScale AspenScaleDecimal4 =
            new AspenScale("0.0001", 10000, 0, true, 4, false, false, 
                InstEnums.ScaleFactors.SCALE_4_DECIMAL);

        public static AspenScale AspenScaleDecimal5 =
            new AspenScale("0.00001", 100000, 0, true, 5, false, false, 
                InstEnums.ScaleFactors.SCALE_5_DECIMAL);

        public static AspenScale AspenScaleDecimal6 =
            new AspenScale("0.000001", 1000000, 0, true, 6, false, false, 
                InstEnums.ScaleFactors.SCALE_6_DECIMAL);

        public static AspenScale AspenScaleDecimal7 =
            new AspenScale("0.0000001", 10000000, 0, true, 7, false, false, 
                InstEnums.ScaleFactors.SCALE_7_DECIMAL);

        public static AspenScale AspenScaleDecimal8 =
            new AspenScale("0.00000001", 100000000, 0, true, 8, false, false, 
                InstEnums.ScaleFactors.SCALE_8_DECIMAL);

        public static AspenScale AspenScaleNR64ths =
            new AspenScale("1/64 NR", 64, 0, false, 6, false, false, 
                InstEnums.ScaleFactors.SCALE_NR_64THS);

        public static AspenScale AspenScaleNR128ths =
            new AspenScale("1/128 NR", 128, 0, false, 7, false, false, 
                InstEnums.ScaleFactors.SCALE_NR_128THS);

        public static AspenScale AspenScaleNR256ths =
            new AspenScale("1/256 NR", 256, 0, false, 8, false, false, 
                InstEnums.ScaleFactors.SCALE_NR_256THS);

        public static AspenScale AspenScaleGovpx =
            new AspenScale("GovPX", 1, 0, false, 1, false, false, InstEnums.ScaleFactors.SCALE_GOVPX);

        public static AspenScale AspenScaleOpra32nds =
            new AspenScale("1/32 OPRA", 16, 0, false, 4, false, false, InstEnums.ScaleFactors.SCALE_OPRA_32NDS);

        public static AspenScale AspenScaleBFHalf32Plus =
            new AspenScale("BF 1/2 32nds +", 32, 2, false, 6, false, false, 
                InstEnums.ScaleFactors.SCALE_BF_HALF_32_PLUS);

        public static AspenScale AspenScaleReduce32nds =
            new AspenScale("1/32 Stocks", 32, 0, false, 5, true, false, 
                InstEnums.ScaleFactors.SCALE_REDUCE_32NDS);
    
        public static AspenScale AspenScaleHalves =
            new AspenScale("1/2", 2, 0, false, 1, false, false, InstEnums.ScaleFactors.SCALE_HALVES);

        public static AspenScale AspenScaleReduce4ths =
            new AspenScale("1/4", 4, 0, false, 2, true, false, InstEnums.ScaleFactors.SCALE_REDUCE_4THS);

        public static AspenScale AspenScaleReduce8ths =
            new AspenScale("1/8", 8, 0, false, 3, true, false, InstEnums.ScaleFactors.SCALE_REDUCE_8THS);
        
        public static AspenScale AspenScaleReduce16ths =
            new AspenScale("1/16", 16, 0, false, 4, true, false, InstEnums.ScaleFactors.SCALE_REDUCE_16THS);
        
        public static AspenScale AspenScaleNR32nds =
            new AspenScale("1/32 NR Futures", 32, 0, false, 5, false, false, 
                InstEnums.ScaleFactors.SCALE_NR_32NDS);

        public static AspenScale AspenScaleReduce64ths =
            new AspenScale("1/64", 64, 0, false, 6, true, false, 
                InstEnums.ScaleFactors.SCALE_REDUCE_64THS);

        public static AspenScale AspenScaleReduce128ths =
            new AspenScale("1/128", 128, 0, false, 7, true, false, 
                InstEnums.ScaleFactors.SCALE_REDUCE_128THS);

        public static AspenScale AspenScaleReduce256ths =
            new AspenScale("1/256", 256, 0, false, 8, true, false, 
                InstEnums.ScaleFactors.SCALE_REDUCE_256THS);

        public static AspenScale AspenScale8thCents =
            new AspenScale("1/8 of Cent", 100, 8, false, 5, false, false, 
                InstEnums.ScaleFactors.SCALE_8THS_OF_CENTS);

        public static AspenScale AspenScaleHalf64ths =
            new AspenScale("1/2 1/64", 64, 2, false, 7, false, false, 
                InstEnums.ScaleFactors.SCALE_HALF_64THS);

        public static AspenScale AspenScale8th32nds =
            new AspenScale("1/8 1/32", 32, 8, false, 8, false, false, 
                InstEnums.ScaleFactors.SCALE_8TH_32NDS);

        public static AspenScale AspenScalePlus32nds =
            new AspenScale("Plus 32nds", 32, 8, false, 5, false, false, 
                InstEnums.ScaleFactors.PLUS32_SCALE);
        
        public static AspenScale AspenScaleOpra =
            new AspenScale("OPRA", 16, 0, false, 4, true, false, InstEnums.ScaleFactors.OPRA_SCALE);
        
        public static AspenScale AspenScaleHalf32nds =
            new AspenScale("1/2 1/32", 32, 2, false, 6, false, false, 
                InstEnums.ScaleFactors.SCALE_HALF_32NDS);

        public static AspenScale AspenScaleQuarter32nds =
            new AspenScale("1/4 1/32", 32, 4, false, 7, false, false, 
                InstEnums.ScaleFactors.SCALE_QUARTER_32NDS);

        /// <summary>
        /// Not readonly because ReadXml fills them in after construction.
        /// </summary>
        private int denominator1;
        private int denominator2;
        private bool isDecimal;
        private bool reduce;
        private bool plus;
        private int numDigits;
        private InstEnums.ScaleFactors myScale;
        private string displayStr;
        private string format;

        /// <summary>
        /// Built on first use of DecimalScales.
        /// </summary>
        private static AspenScale[] decScales;

		/// <summary>
		/// Integer settings without registering; a public parameterless constructor is what
		/// XmlSerializer needs before calling ReadXml.
		/// </summary>
		public AspenScale() : 
			base(FieldType.SCALE)
		{
            displayStr = "1";
			denominator1 = 0;
			denominator2 = 0;
			isDecimal = true;
			numDigits = 0;
			myScale = InstEnums.ScaleFactors.SCALE_INTEGER;
			reduce = false;
			plus = false;
		}


		private AspenScale(String displayStr, int d1, int d2, bool isDec, int numDig, 
			bool reduce, bool plus, InstEnums.ScaleFactors scale) : base(FieldType.SCALE)
		{
		    this.displayStr = displayStr;
			denominator1 = d1;
			denominator2 = d2;
			isDecimal = isDec;
			numDigits = numDig;
			myScale = scale;
			this.reduce = reduce;
			this.plus = plus;

            // Each registering instance becomes the value for its own code.
            scaleMap.Add(scale, this);
        }

        /// <summary>
        /// Like GetScale by code, but throws ArgException instead of returning null when no scale
        /// is registered.
        /// </summary>
        public static AspenScale scaleFactory(InstEnums.ScaleFactors scale)
        {
            AspenScale newscale;
            if (scaleMap.TryGetValue(scale, out newscale) && newscale != null)
            {
                return newscale;
            }
            throw new ArgException("Unknown scale<" + scale.ToString() + ">");
        }

        public static AspenScale GetScale(InstEnums.ScaleFactors scale)
        {
            AspenScale newscale;
            scaleMap.TryGetValue(scale, out newscale);
            return newscale;
        }

        /// <summary>
        /// Takes the first registered single-fraction scale whose first denominator matches; 100
        /// finds the two-decimal scale, because the eighths-of-cents scale also uses 100 but has a
        /// second denominator. For 64 or 32 several scales qualify and the one returned depends on
        /// dictionary order.
        /// </summary>
        public static AspenScale GetScale(int units)
        {
            foreach (KeyValuePair<InstEnums.ScaleFactors, AspenScale> kvp in scaleMap)
            {
                AspenScale scale = kvp.Value;
                if (scale.Denominator1 == units && scale.Denominator2 == 0)
                {
                    return scale;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the map's own values collection, not a copy.
        /// </summary>
        public static ICollection<AspenScale> GetAllScales()
        {
            return scaleMap.Values;
        }

        /// <summary>
        /// Exact, case-sensitive match; "Gap" finds nothing since the gap is not registered.
        /// </summary>
        public static AspenScale FindScaleByDisplayName(String displayName)
        {
            foreach (KeyValuePair<InstEnums.ScaleFactors, AspenScale> kvp in scaleMap)
            {
                AspenScale scale = kvp.Value;
                if (scale.displayStr == displayName)
                {
                    return scale;
                }
            }
            return null;
        }

        public static AspenScale[] DecimalScales
        {
            get
            {
                if (decScales == null)
                {
                    // Index i holds the scale with i + 1 decimal digits.
                    decScales = new AspenScale[8] {
                        AspenScaleDecimal1, AspenScaleDecimal2, AspenScaleDecimal3, AspenScaleDecimal4,
                        AspenScaleDecimal5, AspenScaleDecimal6, AspenScaleDecimal7, AspenScaleDecimal8
                    };
                }
                return decScales;
            }
        }

		private AspenScale(String displayStr) : 
        	base(FieldType.SCALE)
		{
		    this.displayStr = displayStr;
			denominator1 = 0;
			denominator2 = 0;
			isDecimal = true;
			numDigits = 0;
			myScale = InstEnums.ScaleFactors.SCALE_INTEGER;
			reduce = false;
			plus = false;
		}

    	public override bool IsGap 
        { get { return (Object) this == (Object) Gap; } }

		public override int CompareTo(Object o)
		{
			AspenScale scale = o as AspenScale;
            if (scale == null)
            {
                return base.CompareTo(o);
            }

            if (IsGap && !scale.IsGap)
            {
                return -1;
            }

            if (!IsGap && scale.IsGap)
            {
                return 1;
            }

			// Orders by the numeric value of the ScaleFactors code.
			int difference = (int) Scale - (int) scale.Scale;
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

		/// <summary>
		/// Comes from units_set by code, not from Denominator1.
		/// </summary>
		public int Units { get { return units_set[(int) Scale]; } }

		public string DisplayString { get { return displayStr; } }

		/// <summary>
		/// A standard numeric format string built once, for example "F2" for two digits, and reused
		/// afterwards.
		/// </summary>
		public string Format
		{
			get
			{
				if (format == null)
				{
                    format = "F" + numDigits.ToString();
                }
                return format;
            }
        }

		public override Object ToPrimitiveObject()
		{
			return DisplayString;
		}

		public override string ToString()
        {
            return DisplayString + " (Units=" + Units + ")";
        }

		/// <summary>
		/// Two non-gap scales are equal when their codes match, whatever their other fields;
		/// GetHashCode uses the same code to stay consistent.
		/// </summary>
		public override bool Equals(Object obj)
		{
			AspenScale scale = obj as AspenScale;
			if (scale == null)
			{
				return false;
			}
			
			if (IsGap || scale.IsGap)
			{
			    return IsGap && scale.IsGap;
			}
			return myScale == scale.myScale;
		}
		
		public override int GetHashCode()
		{
			return (int) myScale;
		}

		public int Denominator1 { get { return denominator1; } }

		public int Denominator2 { get { return denominator2; } }

		public bool IsDecimal { get { return isDecimal; } }

		/// <summary>
		/// A second denominator of 0 means the scale has only one fraction part.
		/// </summary>
		public bool IsTwoFractions { get { return denominator2 != 0; } }

		public bool IsOneFraction { get { return denominator2 == 0; } }

		public bool Reduce { get { return reduce; } }

		public bool Plus { get { return plus; } }

		public int NumDigits { get { return numDigits; } }

		public InstEnums.ScaleFactors Scale { get { return myScale; } }

		public XmlSchema GetSchema()
		{
			return (null);
		}

		/// <summary>
		/// Reads elements by position in the order WriteXml writes them, so both must keep that
		/// order. Any exception is swallowed, leaving the fields read so far set and the rest as
		/// they were.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			try
			{
				// Steps past the wrapping start element to the first child.
				reader.Read();
				displayStr = reader.ReadElementContentAsString();
				denominator1 = reader.ReadElementContentAsInt();
				denominator2 = reader.ReadElementContentAsInt();
				isDecimal = reader.ReadElementContentAsBoolean();
				numDigits = reader.ReadElementContentAsInt();
				reduce = reader.ReadElementContentAsBoolean();
				plus = reader.ReadElementContentAsBoolean();
				string strScale = reader.ReadElementContentAsString();
				// Case-sensitive; a name not in ScaleFactors throws, which the catch swallows,
				// leaving myScale unchanged.
				myScale = (InstEnums.ScaleFactors) Enum.Parse(typeof(InstEnums.ScaleFactors), strScale, false);
				reader.ReadEndElement();
			}
			catch
			{
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("DisplayString", displayStr);
			writer.WriteElementString("Denominator1", XmlConvert.ToString(denominator1));
			writer.WriteElementString("Denominator2", XmlConvert.ToString(denominator2));
			writer.WriteElementString("IsDecimal", XmlConvert.ToString(isDecimal));
			writer.WriteElementString("NumDigits", XmlConvert.ToString(numDigits));
			writer.WriteElementString("Reduce", XmlConvert.ToString(reduce));
			writer.WriteElementString("Plus", XmlConvert.ToString(plus));
			writer.WriteElementString("Scale", myScale.ToString());
		}
	}

	/// <summary>
	/// Converts between scales and their display names.
	/// </summary>
	public class AspenScaleConverter : TypeConverter
    {
	    private readonly List<string> list;

        /// <summary>
        /// The list is taken once, from scales registered at this time.
        /// </summary>
        public AspenScaleConverter()
        {
            list = new List<string>();
            foreach (AspenScale scale in AspenScale.GetAllScales())
            {
                list.Add(scale.DisplayString);
            }
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(String))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is String)
            {
                // Returns null for a name no registered scale has.
                return AspenScale.FindScaleByDisplayName((String) value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is AspenScale)
            {
                return ((AspenScale) value).DisplayString;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(list);
        }

        /// <summary>
        /// With standard values supported, editors show the display names as a drop-down list.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Converts to targetType through ConvertTo when string conversion is possible, otherwise
        /// returns the value unchanged.
        /// </summary>
        public Object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (CanConvertTo(targetType))
            {
                return ConvertTo(null, culture, value, targetType);
            }
            return value;
        }

        /// <summary>
        /// value must not be null, since its type is read; other types than string are returned
        /// unchanged.
        /// </summary>
        public Object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (CanConvertFrom(value.GetType()))
            {
                return ConvertFrom(null, culture, value);
            }
            return value;
        }
    }
}
