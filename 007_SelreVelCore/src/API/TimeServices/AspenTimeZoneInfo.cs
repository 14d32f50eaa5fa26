/*
 * Describes one numbered time zone with a base UTC offset in minutes, standard, daylight and city
 * names, and an optional AspenSummerTime that adds a seasonal adjustment. Zones are looked up by
 * number or name through TimeZoneInfoCollection.Instance, and static properties pick out the
 * local, display, server and UTC zones. Convert moves a DateTime between two zones by adding the
 * difference of their offsets at that time, and every ConvertTo and ConvertFrom helper routes
 * through it. Equality uses the zone number and names, while ordering uses the base offset.
 */
using SelreVel.Core.TimeServices;
using SelreVel.Logging;
using System;

namespace SelreVel.Core.API.TimeServices
{
    public class AspenTimeZoneInfo : IComparable
    {
        static readonly ILog log
            = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Placeholder zone with number 0, no offset and the name "Undefined"; its summer rule of
        /// -1 marks it as not observing daylight time.
        /// </summary>
        public static AspenTimeZoneInfo UndefinedTimeZoneInfo = new AspenTimeZoneInfo("Undefined");

        /// <summary>
        /// Leaves the zone number at its default of 0 and marks the zone as having no daylight
        /// rule.
        /// </summary>
        internal AspenTimeZoneInfo()
        {
            name = "";
            stdName = "";
            dstName = "";
            cityName = "";
            baseUTCOffset = 0;
            this.summerRule = -1;
        }

        public const int UTC_TIMEZONE_NUM = 11;
        public const int EASTERN_TIMEZONE_NUM = 31;
        public const int CENTRAL_TIMEZONE_NUM = 30;
        public const int MOUNTAIN_TIMEZONE_NUM = 29;
        public const int PACIFIC_TIMEZONE_NUM = 28;
        public const int LONDON_TIMEZONE_NUM = 33;
        public const int PARIS_TIMEZONE_NUM = 38;
        public const int FRANKFURT_TIMEZONE_NUM = 34;
        public const int SINGAPORE_TIMEZONE_NUM = 21;
        public const int BANKOK_TIMEZONE_NUM = 20;
        public const int TOKYO_TIMEZONE_NUM = 22;
        public const int SYDNEY_TIMEZONE_NUM = 37;
        public const int LEGACY_SERVER_TIMEZONE_NUM = 1;

        /// <summary>
        /// Leaves name unset, so Name returns an empty string for zones built this way; null names
        /// passed in are stored as empty strings.
        /// </summary>
        internal AspenTimeZoneInfo(int aspenTimeZone,
                                   int baseUTCOffset,
                                   int summerRule,
                                   String stdName,
                                   String dstName,
                                   String cityName)
        {

            this.aspenTimeZone = aspenTimeZone;
            this.stdName = (stdName == null ? "" : stdName);
            this.dstName = (dstName == null ? "" : dstName);
            this.cityName = (cityName == null ? "" : cityName);
            this.baseUTCOffset = baseUTCOffset;
            this.summerRule = summerRule;
        }

        internal AspenTimeZoneInfo(String name)
        {
            this.name = (name == null ? "" : name);
            stdName = "";
            dstName = "";
            cityName = "";
            baseUTCOffset = 0;
            this.summerRule = -1;
        }

        /// <summary>
        /// Zone number 0 is treated as the local zone.
        /// </summary>
        public static AspenTimeZoneInfo LocalTimeZone
        {
            get
            {
                return GetAspenTimeZone(0);
            }
        }

        public static AspenTimeZoneInfo DisplayTimeZone
        {
            get
            {
                return GetAspenTimeZone(displayTimeZoneNumber);
            }
        }

        public static int DisplayTimeZoneNumber
        {
            get
            {
                return displayTimeZoneNumber;
            }
            // Numbers inside the collection's range are kept, -1 selects the current server zone
            // number, and anything else falls back to 0, the local zone.
            set
            {
                if (value >= 0 && value < NumAspenTimeZones)
                {
                    displayTimeZoneNumber = value;
                }
                else if (value == -1)
                {
                    displayTimeZoneNumber = serverTimeZoneNumber;
                }
                else
                {
                    displayTimeZoneNumber = 0;
                }
            }
        }

        internal static int ServerTimeZoneNumber
        {
            get
            {
                return serverTimeZoneNumber;
            }
            // Out-of-range numbers are ignored, and the previous value stays.
            set
            {
                if (value >= 0 && value < NumAspenTimeZones)
                {
                    serverTimeZoneNumber = value;
                }
            }
        }

        public static AspenTimeZoneInfo UTCTimeZone
        {
            get
            {
                return GetAspenTimeZone(UTC_TIMEZONE_NUM);
            }
        }

        /// <summary>
        /// The result comes from TimeZoneInfoCollection.Instance, and callers such as
        /// GetUtcOffset(int) check it for null.
        /// </summary>
        public static AspenTimeZoneInfo GetAspenTimeZone(int timeZoneNumber)
        {
            return TimeZoneInfoCollection.Instance.GetAspenTimeZone(timeZoneNumber);
        }

        public static int NumAspenTimeZones
        {
            get
            {
                return TimeZoneInfoCollection.Instance.NumAspenTimeZones;
            }
        }

        public static DateTime Convert(int source, int destination, DateTime dateTime)
        {
            return Convert(GetAspenTimeZone(source), GetAspenTimeZone(destination), dateTime);
        }

        /// <summary>
        /// Adds the destination's offset minus the source's offset, both taken at dateTime; for
        /// example a source at -300 minutes and UTC at 0 move the time forward 300 minutes. Both
        /// offsets are read at the same input time, so near a daylight change the destination's
        /// offset is judged by the source-zone clock. DateTime.MinValue and MaxValue pass through
        /// unchanged, and any exception, including one for null zones, is logged and the input is
        /// returned as is.
        /// </summary>
        public static DateTime Convert(AspenTimeZoneInfo source, AspenTimeZoneInfo destination, DateTime dateTime)
        {
            try
            {
                if (source == null || destination == null)
                {
                    // Thrown inside the try, so the catch below turns a null zone into a logged
                    // error and an unchanged result.
                    throw new ArgumentNullException();
                }
                else if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
                {
                    return dateTime;
                }
                else
                {
                    int offsetDst = destination.GetUtcOffset(dateTime);
                    int offsetSrc = source.GetUtcOffset(dateTime);
                    return dateTime.AddMinutes(offsetDst - offsetSrc);
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return dateTime;
            }
        }

        public static DateTime ConvertToUTC(AspenTimeZoneInfo source, DateTime dateTime)
        {
            return Convert(source, UTCTimeZone, dateTime);
        }

        public static DateTime ConvertFromUTC(AspenTimeZoneInfo destination, DateTime dateTime)
        {
            return Convert(UTCTimeZone, destination, dateTime);
        }

        public static DateTime ConvertFromUTCToDisplay(DateTime dateTime)
        {
            return Convert(UTCTimeZone, DisplayTimeZone, dateTime);
        }

        /// <summary>
        /// An unknown zone number gives an offset of 0 rather than failing.
        /// </summary>
        internal static int GetUtcOffset(int tz, DateTime dateTime)
        {
            AspenTimeZoneInfo timeZoneInfo = GetAspenTimeZone(tz);
            if (timeZoneInfo != null)
            {
                return timeZoneInfo.GetUtcOffset(dateTime);
            }
            else
            {
                return 0;
            }
        }

        public static AspenTimeZoneInfo FindTimeZoneByName(String timeZoneName)
        {
            return TimeZoneInfoCollection.Instance.FindTimeZoneByName(timeZoneName);
        }

        internal int SummerRule
        {
            get
            {
                return summerRule;
            }
        }

        internal AspenSummerTime SummerTime
        {
            get
            {
                return summerTime;
            }
            set
            {
                summerTime = value;
            }
        }

        internal int BaseUtcOffset
        {
            get
            {
                return baseUTCOffset;
            }
        }

        /// <summary>
        /// Derived as 600 minus the base offset, so a base offset of -300 gives 900.
        /// </summary>
        internal int ServerBias
        {
            get
            {
                return -1 * baseUTCOffset + 600;
            }
        }

        public String DstName
        {
            get
            {
                if (dstName != null)
                {
                    return dstName;
                }
                else
                {
                    return "";
                }
            }
        }

        public String StdName
        {
            get
            {
                if (stdName != null)
                {
                    return stdName;
                }
                else
                {
                    return "";
                }
            }
        }

        public String CityName
        {
            get
            {
                if (cityName != null)
                {
                    return cityName;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// The six-argument constructor never sets name, so this null check is what turns it into
        /// an empty string.
        /// </summary>
        public String Name
        {
            get
            {
                if (name != null)
                {
                    return name;
                }
                else
                {
                    return "";
                }
            }
        }

        public int AspenTimeZone
        {
            get
            {
                return aspenTimeZone;
            }
        }

        /// <summary>
        /// Based on the summer rule number, not on whether summerTime is set, so a zone can report
        /// observing daylight time while IsDaylightSavingTime still returns false because
        /// summerTime is null.
        /// </summary>
        public Boolean ObservesDaylightTime
        {
            get
            {
                return summerRule >= 0;
            }
        }

        /// <summary>
        /// A city name, when present, wins over both the daylight and the standard name.
        /// </summary>
        public String ShortName(DateTime time)
        {
            if (CityName.Length > 0)
            {
                return CityName;
            }
            else if (ObservesDaylightTime && IsDaylightSavingTime(time))
            {
                return DstName;
            }
            else
            {
                return StdName;
            }
        }

        public DateTime Convert(AspenTimeZoneInfo destination, DateTime dateTime)
        {
            return Convert(this, destination, dateTime);
        }

        public DateTime ConvertToUTC(DateTime dateTime)
        {
            return Convert(this, UTCTimeZone, dateTime);
        }

        public DateTime ConvertFromUTC(DateTime dateTime)
        {
            return Convert(UTCTimeZone, this, dateTime);
        }

        /// <summary>
        /// Unlike ShortName, this ignores the city name and the summer rule and goes only by
        /// IsDaylightSavingTime.
        /// </summary>
        public String GetSystemTimeZoneName(DateTime time)
        {
            if (IsDaylightSavingTime(time))
            {
                return DstName;
            }
            else
            {
                return StdName;
            }
        }

        public Boolean IsDaylightSavingTime(DateTime time)
        {
            return summerTime != null && summerTime.isDST(time);
        }

        /// <summary>
        /// Base offset plus the summer adjustment at dateTime, or the base offset alone when no
        /// summerTime is set.
        /// </summary>
        int GetUtcOffset(DateTime dateTime)
        {
            if (summerTime != null)
            {
                return baseUTCOffset + summerTime.summerAdjustment(dateTime);
            }
            else
            {
                return baseUTCOffset;
            }
        }

        public override String ToString()
        {
            return
                "TimeZone:" + aspenTimeZone.ToString() +
                (StdName.Length > 0 ? ", StdName:" + StdName : "") +
                (DstName.Length > 0 ? ", DstName:" + DstName : "") +
                ", ServerBias:" + ServerBias.ToString() +
                (Name.Length > 0 ? ", Name:" + Name : "");
        }

        /// <summary>
        /// Requires the exact same runtime type; offsets, city name, daylight name and summer rule
        /// play no part in the result.
        /// </summary>
        public override Boolean Equals(System.Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (this.GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                AspenTimeZoneInfo compareObject = (AspenTimeZoneInfo)obj;
                // Equality compares the zone number, StdName and Name, so equal zones share the
                // zone number that GetHashCode uses.
                return this.aspenTimeZone == compareObject.aspenTimeZone
                    && this.StdName.Equals(compareObject.StdName)
                    && this.Name.Equals(compareObject.Name);
            }
        }

        public override int GetHashCode()
        {
            return aspenTimeZone;
        }

        /// <summary>
        /// Casting to object before comparing with null avoids calling this operator again; two
        /// nulls compare equal, and a single null compares unequal.
        /// </summary>
        public static bool operator ==(AspenTimeZoneInfo tzi1, AspenTimeZoneInfo tzi2)
        {
            try
            {
                //one or the other or both may be null
                bool tz1null = (object)tzi1 == null;
                bool tz2null = (object)tzi2 == null;
                if (tz1null || tz2null)
                {
                    return tz1null == tz2null;
                }
                else
                {
                    return tzi1.Equals(tzi2);
                }
            }
            catch (NullReferenceException e)
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug(e);
                }
                return false;
            }
        }

        public static bool operator !=(AspenTimeZoneInfo tzi1, AspenTimeZoneInfo tzi2)
        {
            return !(tzi1 == tzi2);
        }

        /// <summary>
        /// Orders by base UTC offset from largest to smallest, so a zone at +60 sorts before one at
        /// -300; a null argument counts as smaller, and an argument of any other type throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            else if (!(obj is AspenTimeZoneInfo))
            {
                throw new ArgumentException();
            }
            else
            {
                AspenTimeZoneInfo that = (AspenTimeZoneInfo)obj;

                return that.baseUTCOffset - this.baseUTCOffset;
            }
        }

        /// <summary>
        /// Both static numbers start at 0 and are shared by every caller in the process.
        /// </summary>
        static int displayTimeZoneNumber;

        static int serverTimeZoneNumber;

        String name;

        String stdName;


        String dstName;

        String cityName;

        int aspenTimeZone;

        int baseUTCOffset;

        /// <summary>
        /// A negative value means no daylight rule, and the constructors that take no rule set it
        /// to -1.
        /// </summary>
        int summerRule;

        /// <summary>
        /// Set after construction through the SummerTime property; while it is null, offsets ignore
        /// daylight time and IsDaylightSavingTime returns false.
        /// </summary>
        AspenSummerTime summerTime = null;
    }
}
