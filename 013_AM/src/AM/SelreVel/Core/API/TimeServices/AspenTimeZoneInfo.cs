/*
 * Describes one time zone by a zone number, a base UTC offset in minutes, an optional daylight
 * rule and display names, and converts DateTimes between zones by the difference of their offsets.
 * The static lookups forward to TimeZoneInfoCollection.Instance by number or name, and static
 * fields keep the display and server zone numbers. Convert asks each zone for its offset at the
 * given time, adding the AspenSummerTime adjustment when one is attached, then shifts the time by
 * the difference. SummerTime is set after construction, so a zone without it converts with its
 * base offset only.
 */
using System;
using AM.SelreVel.Core.TimeServices;
using SummerTime_t = AM.SelreVel.Core.TimeServices.AspenSummerTime;
using TimeZoneInfoCollection = AM.SelreVel.Core.TimeServices.TimeZoneInfoCollection;

namespace AM.SelreVel.Core.API.TimeServices
{
    public class AspenTimeZoneInfo : IComparable
    {
        /// <summary>
        /// UTCTimeZone looks up this number, so ConvertToUTC, ConvertFromUTC and
        /// ConvertFromUTCToDisplay all depend on the zone stored there.
        /// </summary>
        public const int UTC_TIMEZONE_NUM = 11;

        // IMPORTANT: keep this in sync with version of ZoneInfoTable.xml
        // on application start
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
        /// Built by the name constructor, so it has zone number 0, a base offset of 0, empty std,
        /// dst and city names and summerRule -1, and it reports no daylight time.
        /// </summary>
        static public AspenTimeZoneInfo UndefinedTimeZoneInfo
            = new AspenTimeZoneInfo("Undefined");

        /// <summary>
        /// Static and shared by every caller; DisplayTimeZone looks up this number, and its default
        /// of 0 is the same number LocalTimeZone uses.
        /// </summary>
        static private int displayTimeZoneNumber;
        /// <summary>
        /// Changed only through ServerTimeZoneNumber's setter; the display setter copies it when
        /// given -1.
        /// </summary>
        static private int serverTimeZoneNumber;

        private string  name;
        private string  stdName;
        private string  dstName;
        private string  cityName;

        /// <summary>
        /// The zone number; it is the only input to GetHashCode and one of the three fields Equals
        /// compares.
        /// </summary>
        private int     aspenTimeZone;
        /// <summary>
        /// Minutes added to UTC before any summer adjustment; GetUtcOffset, ServerBias and
        /// CompareTo all read it.
        /// </summary>
        private int     baseUTCOffset;
        /// <summary>
        /// -1 means no daylight rule; ObservesDaylightTime only checks for a value of 0 or more.
        /// </summary>
        private int     summerRule;
        /// <summary>
        /// No constructor sets this, so until the setter runs IsDaylightSavingTime is false and
        /// GetUtcOffset returns the base offset, even when summerRule is 0 or more.
        /// </summary>
        private SummerTime_t summerTime;

        internal AspenTimeZoneInfo()
        {
            name = "";
            stdName = "";
            dstName = "";
            cityName = "";
            baseUTCOffset = 0;
            summerRule = -1;
        }

        /// <summary>
        /// Null std, dst and city names become empty strings. name is left null here, but the Name
        /// property reads null as empty.
        /// </summary>
        internal AspenTimeZoneInfo
        (
            int i_aspenTimeZone,
            int i_baseUTCOffset,
            int i_summerRule,
            string i_stdName,
            string i_dstName,
            string i_cityName
        )
        {
            aspenTimeZone = i_aspenTimeZone;
            stdName = i_stdName == null ? "" : i_stdName;
            dstName = i_dstName == null ? "" : i_dstName;
            cityName = i_cityName == null ? "" : i_cityName;
            baseUTCOffset = i_baseUTCOffset;
            summerRule = i_summerRule;
        }

        internal AspenTimeZoneInfo(String name)
        {
            this.name = name == null ? "" : name;
            stdName = "";
            dstName = "";
            cityName = "";
            baseUTCOffset = 0;
            summerRule = -1;
        }

        // returns location of LocalTime timezone, not city name
        public static AspenTimeZoneInfo LocalTimeZone
        {
            get { 
                return GetAspenTimeZone(0); // local is always 0
            }
        }

        public static AspenTimeZoneInfo DisplayTimeZone
        {
            get { 
                return GetAspenTimeZone(displayTimeZoneNumber); 
            }
        }

        public static int DisplayTimeZoneNumber
        {
            get { 
                return displayTimeZoneNumber; 
            }
            set
            {
                // Example, with 40 zones: 5 is stored as given, -1 copies the server number
                // current at that moment and does not follow later changes to it, and 40 or -7
                // fall back to 0.
                if (value >= 0 && value < NumAspenTimeZones)
                {
                    displayTimeZoneNumber = value;
                }
                else if (value == -1)
                {
                    // default to server
                    displayTimeZoneNumber = serverTimeZoneNumber;
                }
                else
                {
                    // fall back to local time
                    displayTimeZoneNumber = 0;
                }
            }
        }

        internal static int ServerTimeZoneNumber
        {
            get { 
                return serverTimeZoneNumber;
            }
            set
            {
                // An out-of-range value is ignored and the previous number stays; the display
                // setter falls back to 0 instead.
                if (value >= 0 && value < NumAspenTimeZones)
                {
                    serverTimeZoneNumber = value;
                }
            }
        }

        public static AspenTimeZoneInfo UTCTimeZone
        {
            get { 
                return GetAspenTimeZone(UTC_TIMEZONE_NUM);  // UTC
            }
        }

        public static AspenTimeZoneInfo GetAspenTimeZone(int timeZoneNumber)
        {
            // Callers in this class handle a null result: Convert then returns the time unchanged,
            // and GetUtcOffset(int) returns 0.
            return TimeZoneInfoCollection.Instance.GetAspenTimeZone(timeZoneNumber);
        }

        public static int NumAspenTimeZones
        {
            get { 
                return TimeZoneInfoCollection.Instance.NumAspenTimeZones; 
            }
        }

        public static DateTime Convert
        (
            int source,
            int destination,
            DateTime dateTime
        )
        {
            return Convert(GetAspenTimeZone(source),GetAspenTimeZone(destination),dateTime);
        }

        public static DateTime Convert(AspenTimeZoneInfo source, AspenTimeZoneInfo destination, DateTime dateTime)
        {
            if (source == null || destination == null)
            {
                return dateTime;
            }
            try
            {
                // MinValue and MaxValue pass through unchanged because shifting them would leave
                // the DateTime range; any other exception from the arithmetic also returns the
                // input.
                if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
                {
                    return dateTime;
                }
                // Both offsets are taken at the input time, so near a daylight change the
                // destination's offset is the one in force at that instant, not at the result.
                int destBias = destination.GetUtcOffset(dateTime);
                int sourceBias = source.GetUtcOffset(dateTime);
                // Example: source offset -300 and destination offset 0 give 0 - (-300) = 300
                // minutes, so 10:00 becomes 15:00.
                DateTime result = dateTime.AddMinutes(destBias - sourceBias);
                return result;
            }
            catch (Exception)
            {
                // date out of range or something...
                return dateTime;
            }
        }

        public static AspenTimeZoneInfo FindTimeZoneByName(string timeZoneName)
        {
            return TimeZoneInfoCollection.Instance.FindTimeZoneByName(timeZoneName);
        }

        public static DateTime ConvertToUTC(AspenTimeZoneInfo source,
            DateTime dateTime)
        {
            return Convert(source, UTCTimeZone, dateTime);
        }

        public static DateTime ConvertFromUTC(AspenTimeZoneInfo destination,
            DateTime dateTime)
        {
            return Convert(UTCTimeZone, destination, dateTime);
        }

        public static DateTime ConvertFromUTCToDisplay(DateTime dateTime)
        {
            return Convert(UTCTimeZone, DisplayTimeZone, dateTime);
        }

        internal static int GetUtcOffset(int tz, DateTime dateTime)
        {
            AspenTimeZoneInfo atzi = GetAspenTimeZone(tz);
            if (atzi != null)
            {
                return atzi.GetUtcOffset(dateTime);
            }
            else
            {
                return 0;
            }
        }

        internal int SummerRule
        {
            get { 
                return this.summerRule; 
            }
        }

        internal SummerTime_t SummerTime
        {
            get { return summerTime; }
            set { summerTime = value; }
        }

        internal int BaseUtcOffset
        {
            get
            {
                return baseUTCOffset;
            }
        }

        internal int ServerBias
        {
            get { 
                // Example: a base offset of -300 gives 300 + 600 = 900, and a base offset of 60
                // gives 540.
                return -1*baseUTCOffset+600; 
            }
        }

        public string DstName
        {
            get { 
                return dstName == null ? "" : dstName; 
            }
        }

        public string StdName
        {
            get { 
                return stdName == null ? "" : stdName; 
            }
        }

        public string CityName
        {
            get { 
                return cityName == null ? "" : cityName; 
            }
        }

        public string Name
        {
            get { 
                return name == null ? "" : name; 
            }
        }

        public int AspenTimeZone
        {
            get { 
                return aspenTimeZone; 
            }
        }

        public bool ObservesDaylightTime
        {
            get { 
                // Depends only on summerRule, not on whether SummerTime has been attached.
                return summerRule >= 0;
            }
        }

        public string ShortName(DateTime time)
        {
            // A non-empty city name wins whatever the date; the std or dst name is used only when
            // there is no city.
            if (this.CityName.Length > 0)
            {
                return this.CityName;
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

        public string GetSystemTimeZoneName(DateTime time)
        {
            // Unlike ShortName, this ignores CityName and summerRule and relies on SummerTime
            // alone.
            if(this.IsDaylightSavingTime(time))
            {
                return this.DstName;
            }
            else
            {
                return this.StdName;
            }
        }

        private bool IsDaylightSavingTime(DateTime time)
        {
            if (summerTime != null)
            {
                return summerTime.isDST(time);
            }
            return false;
        }

        private int GetUtcOffset(DateTime dateTime)
        {
            if (summerTime != null)
            {
                // The offset is the base offset plus the adjustment that summerTime reports for
                // this date.
                return baseUTCOffset + summerTime.summerAdjustment(dateTime);
            }
            return baseUTCOffset;
        }

        public override string ToString()
        {
            // Example: zone 31 with StdName STD, no DstName or Name and a base offset of -300
            // gives "TimeZone:31, StdName:STD, ServerBias:900".
            return "TimeZone:" + aspenTimeZone + (StdName.Length > 0 ? ", StdName:" + StdName : "") 
                + (DstName.Length > 0 ? ", DstName:" + DstName : "") + ", ServerBias:" + ServerBias
                + (Name.Length > 0 ? ", Name:" + Name : "");
        }

        #region IComparable Members

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            // The runtime types must match exactly, so an instance of a subclass never equals an
            // instance of this class.
            if (this.GetType() != obj.GetType()) return false;
            AspenTimeZoneInfo other = (AspenTimeZoneInfo)obj;
            // Equality compares the zone number, StdName and Name, so equal zones share the
            // zone number that GetHashCode uses.
            return this.aspenTimeZone == other.aspenTimeZone
                && this.StdName.Equals(other.StdName)
                && this.Name.Equals(other.Name);
        }

        public override int GetHashCode()
        {
            return aspenTimeZone;
        }

        public int CompareTo(Object obj)
        {
            // Null sorts before every zone.
            if (obj == null) return 1;
            if (!( obj is AspenTimeZoneInfo)) throw new ArgumentException();

            AspenTimeZoneInfo otherTimeZone = (obj as AspenTimeZoneInfo);
            // Returns the other zone's offset minus this one's, so sorting puts larger base
            // offsets first; offsets 60 and -300 give -360, which places 60 ahead of -300.
            return otherTimeZone.baseUTCOffset - this.baseUTCOffset;
        }

        #endregion
    }
}
