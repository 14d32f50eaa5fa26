/*
 * Defines a closed set of price scale descriptors. Each one is a singleton built in a static field
 * and registered under its ScaleFactors value in a shared map as the type initializes, while a
 * separate Gap marker stays out of the map. Callers reach scales through scaleFactory,
 * GetAllScales, FindScaleByDisplayName or DecimalScales. Each scale reports its denominators,
 * digit count, decimal or fraction kind and a cached numeric format string. For XML serialization
 * a scale writes and reads itself as eight child elements in a fixed order. AspenScaleConverter
 * turns scales into their display strings and back through the same map, and gives property
 * editors a fixed list of choices.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using AM.SelreVel.Core.API.Util;
using ScaleFactors = AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors;

namespace AM.SelreVel.Core.API.Price
{
   /// <summary>
   /// Marked serializable and bound through the TypeConverter attribute to AspenScaleConverter, so
   /// property editors show and accept display strings instead of objects.
   /// </summary>
   [Serializable]
   [System.ComponentModel.TypeConverter(typeof(AspenScaleConverter))]
   public sealed class AspenScale : BaseFieldUpdate, IXmlSerializable
   {
      #region Scale Types

      /// <summary>
      /// Registry filled by the eight-argument constructor as each static scale below initializes.
      /// Static fields initialize in textual order, so this map must stay declared above every
      /// registered scale. If it were moved below them, it would still be null when the first Add
      /// runs and type initialization would fail.
      /// </summary>
      private static IDictionary<ScaleFactors, AspenScale> scaleMap = new Dictionary<ScaleFactors, AspenScale>();
      /// <summary>
      /// Gap marker built with the one-argument constructor, so it is never in scaleMap. IsGap
      /// recognizes it by reference only.
      /// </summary>
      public static AspenScale Gap                = new AspenScale("Gap");
      /// <summary>
      /// Table read by Units with the integer value of a ScaleFactors as the index. It needs an
      /// entry for every factor value in use, or Units throws IndexOutOfRangeException.
      /// </summary>
      private static int[] units_set = { 
        1,     //SCALE_INTEGER     -> 1
        10,    //SCALE_1_DECIMAL   -> 10
        100,   //SCALE_2_DECIMAL   -> 100
        1000,  //SCALE_3_DECIMAL   -> 1000
        10000, //SCALE_4_DECIMAL   -> 10000
        100000,//SCALE_5_DECIMAL   -> 100000
        1000000,//SCALE_6_DECIMAL   -> 1000000
        10000000,//SCALE_7_DECIMAL   -> 10000000
        100000000,//SCALE_8_DECIMAL   -> 100000000
        64,    //SCALE_NR_64THS    -> 64
        128,   //SCALE_NR_128THS   -> 128
        256,   //SCALE_NR_256THS   -> 256
        1,     //SCALE_GOVPX       -> assumes 128ths -> 1
        1,
        64,    //SCALE_OPRA_32NDS  -> 64
        800,
        32,
        2,     //SCALE_BF_HALF_32_PLUS
        4,     //SCALE_REDUCE_32NDS
        8,     //SCALE_HALVES
        16,    //SCALE_REDUCE_4THS
        32,    //SCALE_REDUCE_8THS
        64,    //SCALE_REDUCE_16THS
        128,   //SCALE_NR_32NDS
        256,   //SCALE_REDUCE_64THS
        800,   //SCALE_REDUCE_128THS
        128,   //SCALE_REDUCE_256THS
        256,
        256,
        32,
        64,
        128
      };

      /// <summary>
      /// Arguments are display string, first denominator, second denominator, decimal flag, digit
      /// count, reduce flag, plus flag and scale factor. For AspenScaleDecimal2 that gives
      /// denominator 100, no second denominator, decimal and 2 digits, so Format yields "F2".
      /// </summary>
      public static AspenScale AspenScaleInteger  = new AspenScale("1", 0, 0, true, 0, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_INTEGER); // remark "normal, no decimal"
      public static AspenScale AspenScaleDecimal1  = new AspenScale("0.1", 10, 0, true, 1, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_1_DECIMAL); // remark "decimal, 1"
      public static AspenScale AspenScaleDecimal2  = new AspenScale("0.01", 100, 0, true, 2, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_2_DECIMAL); // remark "decimal, 2digit"
      public static AspenScale AspenScaleDecimal3  = new AspenScale("0.001", 1000, 0, true, 3, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_3_DECIMAL); // remark "decimal, 3digit"
      public static AspenScale AspenScaleDecimal4  = new AspenScale("0.0001", 10000, 0, true, 4, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_4_DECIMAL); // remark "decimal, 4digit"
      public static AspenScale AspenScaleDecimal5  = new AspenScale("0.00001", 100000, 0, true, 5, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_5_DECIMAL); // remark "decimal, 5digit"
      public static AspenScale AspenScaleDecimal6  = new AspenScale("0.000001", 1000000, 0, true, 6, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_6_DECIMAL); // remark "decimal, 6digit"
      public static AspenScale AspenScaleDecimal7  = new AspenScale("0.0000001", 10000000, 0, true, 7, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_7_DECIMAL); // remark "decimal, 7digit"
      public static AspenScale AspenScaleDecimal8  = new AspenScale("0.00000001", 100000000, 0, true, 8, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_8_DECIMAL); // remark "decimal, 8digit"
      /// <summary>
      /// Fraction scales clear the decimal flag and carry the fraction base in the first
      /// denominator, 64 here. The digit count still drives Format, giving "F6" for this scale.
      /// </summary>
      public static AspenScale AspenScaleNR64ths   = new AspenScale("1/64 NR", 64, 0, false, 6, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_NR_64THS); // remark "1/64s but DO NOT round up"
      public static AspenScale AspenScaleNR128ths  = new AspenScale("1/128 NR", 128, 0, false, 7, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_NR_128THS); // remark "1/128s but DO NOT round up"
      public static AspenScale AspenScaleNR256ths  = new AspenScale("1/256 NR", 256, 0, false, 8, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_NR_256THS); // remark "1/256s but DO NOT round up"
      public static AspenScale AspenScaleGovpx     = new AspenScale("GovPX", 1, 0, false, 1, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_GOVPX); // remark "GOVT TN BILL: Use 128ths units"
      public static AspenScale AspenScaleOpra32nds = new AspenScale("1/32 OPRA", 16, 0, false, 4, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_OPRA_32NDS); // remark "5 plus round up at 64ths, Use 64ths units"
      public static AspenScale AspenScaleBFHalf32Plus = new AspenScale("BF 1/2 32nds +", 32, 2, false, 6, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_BF_HALF_32_PLUS); // remark "FT - UK bonds fractions, /2/32, with 2's=+, Use 64th units"
      public static AspenScale AspenScaleReduce32nds     = new AspenScale("1/32 Stocks", 32, 0, false, 5, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_32NDS); // remark "1/32s with reduce fractions, Use 128ths units"
      public static AspenScale AspenScaleHalves    = new AspenScale("1/2", 2, 0, false, 1, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_HALVES); // remark "1/2s, Use 2ths units"
      public static AspenScale AspenScaleReduce4ths        = new AspenScale("1/4", 4, 0, false, 2, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_4THS); // remark "1/4s with reduce fractions, Use 16ths units"
      public static AspenScale AspenScaleReduce8ths        = new AspenScale("1/8", 8, 0, false, 3, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_8THS); // remark "1/8s with reduce fractions, Use 32ths units"
      public static AspenScale AspenScaleReduce16ths       = new AspenScale("1/16", 16, 0, false, 4, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_16THS); // remark "1/16s with reduce fractions, Use 64ths units"
      public static AspenScale AspenScaleNR32nds           = new AspenScale("1/32 NR Futures", 32, 0, false, 5, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_NR_32NDS); // remark "fseries futures 1/32s but DO NOT round up, Use 128ths units"
      public static AspenScale AspenScaleReduce64ths       = new AspenScale("1/64", 64, 0, false, 6, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_64THS); // remark "1/64 with reduce fractions, Use 64ths units"
      public static AspenScale AspenScaleReduce128ths      = new AspenScale("1/128", 128, 0, false, 7, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_128THS); // remark "1/128 with reduce fractions, Use 128ths units"
      public static AspenScale AspenScaleReduce256ths      = new AspenScale("1/256", 256, 0, false, 8, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_REDUCE_256THS); // remark "1/256 with reduce fractions, Use 256ths units"
      /// <summary>
      /// A nonzero second denominator, 8 here with 100 as the first, makes IsTwoFractions true for
      /// this scale and for the others below with a nonzero second argument.
      /// </summary>
      public static AspenScale AspenScale8thCents   = new AspenScale("1/8 of Cent", 100, 8, false, 5, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_8THS_OF_CENTS); // remark "bund futures 1/100s w/ 8ths=+, Use 32ths units"
      public static AspenScale AspenScaleHalf64ths   = new AspenScale("1/2 1/64", 64, 2, false, 7, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_HALF_64THS); // remark "japanese bond futures - 2nd leg of spread (JGB), Use 256th units"
      public static AspenScale AspenScale8th32nds   = new AspenScale("1/8 1/32", 32, 8, false, 8, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_8TH_32NDS); // remark "bund futures 1/32s with 8ths = +, Use 256ths units"
      public static AspenScale AspenScalePlus32nds  = new AspenScale("Plus 32nds", 32, 8, false, 5, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.PLUS32_SCALE); // remark "fseries futures+32s 14=> +, Use 128ths units"
      public static AspenScale AspenScaleOpra         = new AspenScale("OPRA", 16, 0, false, 4, true, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.OPRA_SCALE); // remark "OPRA option fractions Use scale=16, reduce, 64ths"
      public static AspenScale AspenScaleHalf32nds  = new AspenScale("1/2 1/32", 32, 2, false, 6, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_HALF_32NDS); // remark "uk future bond fractions, 2's as + sign, Use 64ths units"
      public static AspenScale AspenScaleQuarter32nds= new AspenScale("1/4 1/32", 32, 4, false, 7, false, false, AM.SelreVel.Core.API.Util.InstEnums.ScaleFactors.SCALE_QUARTER_32NDS); // remark "2 and 6 are +, usually shorten string,Use 128th units"
      #endregion

      #region Internal Data

      /// <summary>
      /// Per-scale settings are set once by a constructor and overwritten afterwards only by
      /// ReadXml.
      /// </summary>
      private int             denominator1;
      private int             denominator2;
      private bool            isDecimal;
      private bool            reduce;
      private bool            plus;
      private int             numDigits;
      private ScaleFactors    myScale;
      private string          displayStr;
      /// <summary>
      /// Format string cached on the first read of Format.
      /// </summary>
      private string          format;
      #endregion

      #region CTORs and Factories
      /// <summary>
      /// Parameterless constructor, which XmlSerializer needs before it calls ReadXml. It copies
      /// the integer scale's settings but does not register itself. The new object is therefore a
      /// distinct instance, yet it still equals AspenScaleInteger because Equals compares scale
      /// factor and gap state.
      /// </summary>
      public AspenScale() : base(FieldType.SCALE)
      {
         displayStr = "1";
         denominator1 = 0;
         denominator2 = 0;
         isDecimal = true;
         numDigits = 0;
         myScale = ScaleFactors.SCALE_INTEGER;
         reduce = false;
         plus = false;
      }

      /// <summary>
      /// Registering constructor: each call adds the instance under its scale factor. Dictionary
      /// Add throws ArgumentException on a repeated key, so two static scales sharing a factor
      /// would make the whole type fail to initialize.
      /// </summary>
      private AspenScale(string displayStr, int d1, int d2, bool isDec, int numDig, bool reduce, bool plus, ScaleFactors scale) : base(FieldType.SCALE)
      {
         this.displayStr = displayStr;
         denominator1 = d1;
         denominator2 = d2;
         isDecimal = isDec;
         numDigits = numDig;
         myScale = scale;
         this.reduce = reduce;
         this.plus = plus;
         scaleMap.Add(scale, this);
      }

      /// <summary>
      /// Looks the factor up in the registry and returns the shared instance, so repeated calls
      /// with the same factor give the same object. A factor with no registered scale throws
      /// ArgException with the factor's name in the message.
      /// </summary>
      static public AspenScale scaleFactory(ScaleFactors scale)
      {
         if (scaleMap.ContainsKey(scale))
         {
            AspenScale as1 = scaleMap[scale];
            if (as1 != null) return as1;
         }
         throw new ArgException("Unknown scale<" + scale.ToString() + ">");
      }

      /// <summary>
      /// Returns the registry's values, which are the registered scales without Gap. Dictionary
      /// promises no enumeration order, so callers should not rely on one.
      /// </summary>
      static public ICollection<AspenScale> GetAllScales()
      {
         return scaleMap.Values;
      }

      /// <summary>
      /// Linear search by exact, case-sensitive string equality on the display string. It returns
      /// null when nothing matches, so "Gap" or a misspelled name gives null. The registered
      /// display strings are all distinct, so at most one scale can match.
      /// </summary>
      static public AspenScale FindScaleByDisplayName(String displayName)
      {
         foreach (KeyValuePair<ScaleFactors, AspenScale> kv in scaleMap)
         {
            AspenScale as1 = kv.Value;
            if (as1.displayStr == displayName)   
            {
               return as1;
            }
         }
         return null;
      }

      /// <summary>
      /// Lazily built array behind DecimalScales.
      /// </summary>
      static AspenScale[] decScales = null;

      /// <summary>
      /// The eight decimal scales, from one to eight places in ascending order, built on first
      /// read; the integer scale is not included. The same array is returned on every read, so
      /// writing into it changes what later callers see.
      /// </summary>
      public static AspenScale[] DecimalScales
      {
         get
         {
            if (decScales == null)
            {
               decScales = new AspenScale[]
               {
                  AspenScaleDecimal1, AspenScaleDecimal2, AspenScaleDecimal3, AspenScaleDecimal4,
                  AspenScaleDecimal5, AspenScaleDecimal6, AspenScaleDecimal7, AspenScaleDecimal8
               };
            }
            return decScales;
         }
      }

      /// <summary>
      /// Constructor used only for Gap: it takes integer-scale settings with the given display
      /// string and skips scaleMap. As a result scaleFactory, GetAllScales and
      /// FindScaleByDisplayName never return the gap marker.
      /// </summary>
      private AspenScale(string displayStr) : base(FieldType.SCALE)
      {
         this.displayStr = displayStr;
         denominator1 = 0;
         denominator2 = 0;
         isDecimal = true;
         numDigits = 0;
         myScale = ScaleFactors.SCALE_INTEGER;
         reduce = false;
         plus = false;
      }

      #endregion

      /// <summary>
      /// Reference test against the Gap field. A scale read back by ReadXml is a new object, so it
      /// is never the gap even when its data matches.
      /// </summary>
      public override bool IsGap
      {
         get
         {
            return this == Gap;
         }
      }

      #region IComparable Members

      /// <summary>
      /// Gap sorts before any other scale. Between two non-gap scales, the integer values of their
      /// factors decide, reduced to -1, 0 or 1. Another BaseFieldUpdate type falls back to the base
      /// text comparison.
      /// </summary>
      public override int CompareTo(object o)
      {
         AspenScale p2 = o as AspenScale;
         if (p2 == null) return base.CompareTo(o);
         else if (IsGap  && !p2.IsGap)     return -1;
         else if (!IsGap && p2.IsGap)      return 1;
         else
         {
            int result = (int) myScale - (int)p2.Scale;
            if (result < 0)         return -1;
            else if (result > 0)    return 1;
            else                    return 0;
         }
      }

      #endregion

      #region Property/AspenScale
      /// <summary>
      /// Looks up units_set at the factor's integer value. The number comes from that table, not
      /// from the denominators.
      /// </summary>
      public int Units
      {
         get
         {
            return units_set[(int)Scale];
         }
      }
      public string DisplayString
      {
         get
         {
            return displayStr;
         }
      }
      /// <summary>
      /// Builds a standard .NET fixed-point format string from the digit count on first read and
      /// caches it. Three digits give "F3", so 1.5 formats as "1.500".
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
      #endregion

      #region BaseFieldUpdate Protocol

      public override object ToPrimitiveObject()
      {
         return DisplayString;
      }

      /// <summary>
      /// Text form made of the display string followed by the Units value in parentheses. Because
      /// it reads Units, it depends on the units table having an entry for this factor.
      /// </summary>
      public override string ToString()
      {
         return DisplayString + " (Units=" + Units + ")";
      }

      /// <summary>
      /// Equality is by scale factor and gap state, not by reference. Gap and AspenScaleInteger
      /// share SCALE_INTEGER but differ in IsGap, so they are unequal, while a parameterless or
      /// deserialized copy of a registered scale equals that scale.
      /// </summary>
      public override bool Equals(Object obj)
      {
         AspenScale as1 = obj as AspenScale;
         if (as1 == null)  return false;
         return (myScale == as1.myScale && IsGap == as1.IsGap);
      }

      /// <summary>
      /// Hash is the factor's integer value, which stays consistent with Equals because equal
      /// scales share a factor. Gap shares its hash with AspenScaleInteger.
      /// </summary>
      public override int GetHashCode()
      {
         return (int)myScale;
      }

      #endregion

      #region Property/AspenScale

      public int Denominator1
      {
         get { return denominator1; }
      }

      public int Denominator2
      {
         get { return denominator2; }
      }

      public bool IsDecimal
      {
         get { return isDecimal; }
      }

      /// <summary>
      /// True when a second denominator is set, as for "1/8 1/32" with 32 and 8. IsOneFraction is
      /// its exact complement, so decimal scales count as one fraction.
      /// </summary>
      public bool IsTwoFractions
      {
         get { return (denominator2 != 0); }
      }

      public bool IsOneFraction
      {
         get { return (denominator2 == 0); }
      }

      public bool Reduce
      {
         get { return reduce; }
      }

      public bool Plus
      {
         get { return plus; }
      }

      public int NumDigits
      {
         get { return numDigits; }
      }

      public ScaleFactors Scale
      {
         get { return myScale; }
      }

      #endregion

      #region IXmlSerializable Members

      /// <summary>
      /// No schema is supplied; returning null is the expected answer for IXmlSerializable types.
      /// </summary>
      public XmlSchema GetSchema()
      {
         return null;
      }

      /// <summary>
      /// Reads the body that WriteXml produces. Element names are not checked, only their order, so
      /// the eight children must appear exactly as written. The object read this way is not
      /// registered in scaleMap.
      /// </summary>
      public void ReadXml(XmlReader reader)
      {
         // Any exception stops reading and is discarded. Fields already read keep their new
         // values, the rest keep their old ones, and the reader stays wherever it stopped.
         try
         {
            // Steps from the wrapper start element onto the first child.
            reader.Read();
            displayStr = reader.ReadElementContentAsString();
            denominator1 = reader.ReadElementContentAsInt();
            denominator2 = reader.ReadElementContentAsInt();
            isDecimal = reader.ReadElementContentAsBoolean();
            numDigits = reader.ReadElementContentAsInt();
            reduce = reader.ReadElementContentAsBoolean();
            plus = reader.ReadElementContentAsBoolean();
            string sc = reader.ReadElementContentAsString();
            // WriteXml stores the factor's enum name, which Enum.Parse turns back into the value.
            myScale = (ScaleFactors)Enum.Parse(typeof(ScaleFactors), sc);
            // Consumes the wrapper's end element so the reader sits after this object.
            reader.ReadEndElement();
         }
         catch
         {
         }
      }

      /// <summary>
      /// Writes eight child elements in the order ReadXml expects, using XmlConvert for
      /// culture-independent text for numbers and booleans. The wrapper element itself is written
      /// by the caller.
      /// </summary>
      public void WriteXml(XmlWriter writer)
      {
         writer.WriteElementString("DisplayString", displayStr);
         writer.WriteElementString("Denominator1",  XmlConvert.ToString(denominator1));
         writer.WriteElementString("Denominator2",  XmlConvert.ToString(denominator2));
         writer.WriteElementString("IsDecimal",     XmlConvert.ToString(isDecimal));
         writer.WriteElementString("NumDigits",     XmlConvert.ToString(numDigits));
         writer.WriteElementString("Reduce",        XmlConvert.ToString(reduce));
         writer.WriteElementString("Plus",          XmlConvert.ToString(plus));
         writer.WriteElementString("Scale",         myScale.ToString());
      }

      #endregion



   }

   /// <summary>
   /// Type converter attached to AspenScale: strings become scales by display name, and scales
   /// become their display strings.
   /// </summary>
   public class AspenScaleConverter : System.ComponentModel.TypeConverter
   {
      /// <summary>
      /// Display strings captured once, in the constructor, from the registry.
      /// </summary>
      private List<string> list;

      /// <summary>
      /// Calling GetAllScales runs AspenScale's static initialization first, so every registered
      /// scale appears in the list; Gap is not among them.
      /// </summary>
      public AspenScaleConverter()
      {
         list = new List<string>();
         foreach (AspenScale a in AspenScale.GetAllScales())
         {
            list.Add(a.DisplayString);
         }
      }

      public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
      {
         if (sourceType == typeof(string))   // the only conversion we do from, is from a string to an AspenScale
            return true;
         return base.CanConvertFrom(context, sourceType);
      }

      public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
      {
         if (destinationType == typeof(string))  // the only conversion we do to, is from AspenScale to string
            return true;
         return base.CanConvertTo(context, destinationType);
      }

      /// <summary>
      /// A string goes through FindScaleByDisplayName, so an unknown name returns null rather than
      /// throwing. Other inputs use the base behavior.
      /// </summary>
      public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
      {
         if (value is String)
         {
            return AspenScale.FindScaleByDisplayName((string)value);
         }
         return base.ConvertFrom(context, culture, value);
      }

      /// <summary>
      /// Only the AspenScale-to-string case is handled here; everything else goes to the base
      /// converter.
      /// </summary>
      public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
      {
         if ((destinationType == typeof(string)) && (value is AspenScale))
         {
            return ((AspenScale)value).DisplayString;
         }
         return base.ConvertTo(context, culture, value, destinationType);
      }

      /// <summary>
      /// The standard values are the captured display strings rather than AspenScale objects.
      /// </summary>
      public override System.ComponentModel.TypeConverter.StandardValuesCollection  GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
      {
          return new StandardValuesCollection(list); 
      }

      /// <summary>
      /// This code tells us that this type does support the list of values.                
      /// </summary>
      public override bool GetStandardValuesSupported(
          System.ComponentModel.ITypeDescriptorContext context)
      {
          return true;
      }

      /// <summary>
      /// Converts through ConvertTo with a null context when the target type is string, and
      /// otherwise returns the value unchanged; parameter is ignored.
      /// </summary>
      public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // we only process if the destination type matches what we know how to do
         if (CanConvertTo(targetType))
         {
            return ConvertTo(null, culture, value, targetType);
         }
         return value;
      }

      /// <summary>
      /// Reads the value's runtime type first, so value must not be null. A string becomes a scale,
      /// or null, through ConvertFrom; anything else comes back unchanged.
      /// </summary>
      public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // we only process if the dest type knows how to convert
         if (CanConvertFrom(value.GetType()))
         {
            return ConvertFrom(null, culture, value);
         }
         return value;
      }

   }
}
