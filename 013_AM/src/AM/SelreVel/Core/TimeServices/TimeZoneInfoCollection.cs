/*
 * Keeps one shared table of time-zone entries indexed by zone number, with 101 slots running from
 * 0 to MAX_POSSIBLE_TIMEZONE. Construction fills slots 1 to 40 with predefined offsets, slots 41
 * and up with the undefined entry, and slot 0 with a placeholder named Z00. Zone text then arrives
 * in pieces tagged with sequence numbers through AppendTimeZoneTextInfo. CompleteTimeZoneTextInfo
 * must be called afterwards to parse it: zone lines overwrite slots, SUMMER blocks become rules
 * attached to zones by rule number, and slot 0 is rebuilt from the machine's local zone. Lookups
 * go by number or by name.
 */
using System;
using System.Resources;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AM.SelreVel.Core.API.TimeServices;

namespace AM.SelreVel.Core.TimeServices
{
    /// <summary>
    /// TimeZoneInfoCollection manages settings for AspenTimeZones.
    /// For each Aspen time zone it keeps track of
    /// 1. Base UTC effset
    /// 2. Davelight saving time summer rule (for days when daylight saving time is in affect)
    /// 3. Aspen time zone abbreviations used in the regular time presentation
    /// 4. Firth abbreviations used in the summer time presentation
    /// In addition, it keeps a log of summer time definitions for saving time purposes
    /// </summary>
    internal sealed class TimeZoneInfoCollection
    {
        /// <summary>
        /// Each parsed bias has this subtracted, and the predefined offsets are built the same way
        /// as value minus 600: zone 1 gets -600, zone 11 gets 0, and zone 16's 840 gives 240.
        /// </summary>
        internal const int SERVER_BIAS_OFFSET = 600;
        /// <summary>
        /// Zones 1 to 27 get stepped offsets, while zones 28 to 40 get offset 0.
        /// </summary>
        internal const int MAX_STANDARD_ONLY_TIMEZONE = 27;
        internal const int MAX_PREDEFINED_TIMEZONE = 40;
        /// <summary>
        /// The table holds this many slots plus one, so 100 is a valid index. AddAspenTZInfo drops
        /// any higher number.
        /// </summary>
        internal const int MAX_POSSIBLE_TIMEZONE = 100;

        /// <summary>
        /// Built by the static initializer. Any exception thrown during setup is caught and
        /// dropped, which leaves whatever slots were already filled.
        /// </summary>
        static internal readonly TimeZoneInfoCollection Instance = new TimeZoneInfoCollection();

        /// <summary>
        /// Private constructor sets predefined aspen time zones follwed by an additional timezone built
        /// from the Windows System TimeZoneInfo in SetLocalTZArrayZero
        /// </summary>
        TimeZoneInfoCollection()
        {
            try
            {
                // Allocated before SetDefaultTimeZones runs, because every AddAspenTZInfo call
                // writes straight into this array.
                aspenTimeZoneSet = new AspenTimeZoneInfo[MAX_POSSIBLE_TIMEZONE + 1];
                SetDefaultTimeZones();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns null for every zone, so each predefined zone gets a null standard name.
        /// </summary>
        string StandardResourceName(int tzNumber, ResourceManager resourceMgr)
        {
            return null;
        }

        /// <summary>
        /// Returns null for every zone, so each predefined zone gets a null daylight name.
        /// </summary>
        string DaylightResourceName(int tzNumber, ResourceManager resourceMgr)
        {
            return null;
        }

        /// <summary>
        /// Returns null for every zone, so all entries, parsed ones included, get a null city name.
        /// </summary>
        string CityResourceName(int tzNumber, ResourceManager resourceMgr)
        {
            return null;
        }

        void SetDefaultTimeZones()
        {
            ResourceManager resourceMgr = null;

            try
            { 
            // Released in the finally block below. The name helpers above ignore it.
            resourceMgr = new ResourceManager(typeof(TimeZoneInfoCollection));

            // Every predefined zone gets summer rule -1. Parsed rule numbers come from digit
            // strings and are never negative, so these zones get no summer time unless a parsed
            // line replaces them.
            AddAspenTZInfo(1, -1 * SERVER_BIAS_OFFSET, -1, StandardResourceName(1, resourceMgr), DaylightResourceName(1, resourceMgr), CityResourceName(1, resourceMgr));
            AddAspenTZInfo(2, -1 * (SERVER_BIAS_OFFSET - 60), -1, StandardResourceName(2, resourceMgr), DaylightResourceName(2, resourceMgr), CityResourceName(2, resourceMgr));
            AddAspenTZInfo(3, -1 * (SERVER_BIAS_OFFSET - 120), -1, StandardResourceName(3, resourceMgr), DaylightResourceName(3, resourceMgr), CityResourceName(3, resourceMgr));
            AddAspenTZInfo(4, -1 * (SERVER_BIAS_OFFSET - 180), -1, StandardResourceName(4, resourceMgr), DaylightResourceName(4, resourceMgr), CityResourceName(4, resourceMgr));
            AddAspenTZInfo(5, -1 * (SERVER_BIAS_OFFSET - 240), -1, StandardResourceName(5, resourceMgr), DaylightResourceName(5, resourceMgr), CityResourceName(5, resourceMgr));
            AddAspenTZInfo(6, -1 * (SERVER_BIAS_OFFSET - 300), -1, StandardResourceName(6, resourceMgr), DaylightResourceName(6, resourceMgr), CityResourceName(6, resourceMgr));
            AddAspenTZInfo(7, -1 * (SERVER_BIAS_OFFSET - 360), -1, StandardResourceName(7, resourceMgr), DaylightResourceName(7, resourceMgr), CityResourceName(7, resourceMgr));
            AddAspenTZInfo(8, -1 * (SERVER_BIAS_OFFSET - 420), -1, StandardResourceName(8, resourceMgr), DaylightResourceName(8, resourceMgr), CityResourceName(8, resourceMgr));
            AddAspenTZInfo(9, -1 * (SERVER_BIAS_OFFSET - 480), -1, StandardResourceName(9, resourceMgr), DaylightResourceName(9, resourceMgr), CityResourceName(9, resourceMgr));
            AddAspenTZInfo(10, -1 * (SERVER_BIAS_OFFSET - 540), -1, StandardResourceName(10, resourceMgr), DaylightResourceName(10, resourceMgr), CityResourceName(10, resourceMgr));
            AddAspenTZInfo(11, -1 * (SERVER_BIAS_OFFSET - SERVER_BIAS_OFFSET), -1, StandardResourceName(11, resourceMgr), DaylightResourceName(11, resourceMgr), CityResourceName(11, resourceMgr));
            AddAspenTZInfo(12, -1 * (SERVER_BIAS_OFFSET - 660), -1, StandardResourceName(12, resourceMgr), DaylightResourceName(12, resourceMgr), CityResourceName(12, resourceMgr));
            AddAspenTZInfo(13, -1 * (SERVER_BIAS_OFFSET - 720), -1, StandardResourceName(13, resourceMgr), DaylightResourceName(13, resourceMgr), CityResourceName(13, resourceMgr));
            AddAspenTZInfo(14, -1 * (SERVER_BIAS_OFFSET - 780), -1, StandardResourceName(14, resourceMgr), DaylightResourceName(14, resourceMgr), CityResourceName(14, resourceMgr));
            // Not every step is 60: the values 810, 930 and 1170 give offsets of 210, 330 and 570,
            // which sit half an hour from their neighbours.
            AddAspenTZInfo(15, -1 * (SERVER_BIAS_OFFSET - 810), -1, StandardResourceName(15, resourceMgr), DaylightResourceName(15, resourceMgr), CityResourceName(15, resourceMgr));
            AddAspenTZInfo(16, -1 * (SERVER_BIAS_OFFSET - 840), -1, StandardResourceName(16, resourceMgr), DaylightResourceName(16, resourceMgr), CityResourceName(16, resourceMgr));
            AddAspenTZInfo(17, -1 * (SERVER_BIAS_OFFSET - 900), -1, StandardResourceName(17, resourceMgr), DaylightResourceName(17, resourceMgr), CityResourceName(17, resourceMgr));
            AddAspenTZInfo(18, -1 * (SERVER_BIAS_OFFSET - 930), -1, StandardResourceName(18, resourceMgr), DaylightResourceName(18, resourceMgr), CityResourceName(18, resourceMgr));
            AddAspenTZInfo(19, -1 * (SERVER_BIAS_OFFSET - 960), -1, StandardResourceName(19, resourceMgr), DaylightResourceName(19, resourceMgr), CityResourceName(19, resourceMgr));
            AddAspenTZInfo(20, -1 * (SERVER_BIAS_OFFSET - 1020), -1, StandardResourceName(20, resourceMgr), DaylightResourceName(20, resourceMgr), CityResourceName(20, resourceMgr));
            AddAspenTZInfo(21, -1 * (SERVER_BIAS_OFFSET - 1080), -1, StandardResourceName(21, resourceMgr), DaylightResourceName(21, resourceMgr), CityResourceName(21, resourceMgr));
            AddAspenTZInfo(22, -1 * (SERVER_BIAS_OFFSET - 1140), -1, StandardResourceName(22, resourceMgr), DaylightResourceName(22, resourceMgr), CityResourceName(22, resourceMgr));
            AddAspenTZInfo(23, -1 * (SERVER_BIAS_OFFSET - 1170), -1, StandardResourceName(23, resourceMgr), DaylightResourceName(23, resourceMgr), CityResourceName(23, resourceMgr));
            AddAspenTZInfo(24, -1 * (SERVER_BIAS_OFFSET - 1200), -1, StandardResourceName(24, resourceMgr), DaylightResourceName(24, resourceMgr), CityResourceName(24, resourceMgr));
            AddAspenTZInfo(25, -1 * (SERVER_BIAS_OFFSET - 1260), -1, StandardResourceName(25, resourceMgr), DaylightResourceName(25, resourceMgr), CityResourceName(25, resourceMgr));
            AddAspenTZInfo(26, -1 * (SERVER_BIAS_OFFSET - 1320), -1, StandardResourceName(26, resourceMgr), DaylightResourceName(26, resourceMgr), CityResourceName(26, resourceMgr));
            // Zone 27 ends the stepped range at 1380 - 600 = 780.
            AddAspenTZInfo(MAX_STANDARD_ONLY_TIMEZONE, -1 * (SERVER_BIAS_OFFSET - 1380), -1, StandardResourceName(MAX_STANDARD_ONLY_TIMEZONE, resourceMgr), DaylightResourceName(MAX_STANDARD_ONLY_TIMEZONE, resourceMgr), CityResourceName(MAX_STANDARD_ONLY_TIMEZONE, resourceMgr));
            AddAspenTZInfo(28, 0, -1, StandardResourceName(28, resourceMgr), DaylightResourceName(28, resourceMgr), CityResourceName(28, resourceMgr));
            AddAspenTZInfo(29, 0, -1, StandardResourceName(29, resourceMgr), DaylightResourceName(29, resourceMgr), CityResourceName(29, resourceMgr));
            AddAspenTZInfo(30, 0, -1, StandardResourceName(130, resourceMgr), DaylightResourceName(30, resourceMgr), CityResourceName(30, resourceMgr));
            AddAspenTZInfo(31, 0, -1, StandardResourceName(31, resourceMgr), DaylightResourceName(31, resourceMgr), CityResourceName(31, resourceMgr));
            AddAspenTZInfo(32, 0, -1, StandardResourceName(32, resourceMgr), DaylightResourceName(32, resourceMgr), CityResourceName(32, resourceMgr));
            AddAspenTZInfo(33, 0, -1, StandardResourceName(33, resourceMgr), DaylightResourceName(33, resourceMgr), CityResourceName(33, resourceMgr));
            AddAspenTZInfo(34, 0, -1, StandardResourceName(34, resourceMgr), DaylightResourceName(34, resourceMgr), CityResourceName(34, resourceMgr));
            AddAspenTZInfo(35, 0, -1, StandardResourceName(35, resourceMgr), DaylightResourceName(35, resourceMgr), CityResourceName(35, resourceMgr));
            AddAspenTZInfo(36, 0, -1, StandardResourceName(36, resourceMgr), DaylightResourceName(36, resourceMgr), CityResourceName(36, resourceMgr));
            AddAspenTZInfo(37, 0, -1, StandardResourceName(37, resourceMgr), DaylightResourceName(37, resourceMgr), CityResourceName(37, resourceMgr));
            AddAspenTZInfo(38, 0, -1, StandardResourceName(38, resourceMgr), DaylightResourceName(38, resourceMgr), CityResourceName(38, resourceMgr));
            AddAspenTZInfo(39, 0, -1, StandardResourceName(39, resourceMgr), DaylightResourceName(39, resourceMgr), CityResourceName(39, resourceMgr));
            AddAspenTZInfo(MAX_PREDEFINED_TIMEZONE, 0, -1, StandardResourceName(MAX_PREDEFINED_TIMEZONE, resourceMgr), DaylightResourceName(MAX_PREDEFINED_TIMEZONE, resourceMgr), CityResourceName(MAX_PREDEFINED_TIMEZONE, resourceMgr));

            // Slots 41 up to 100 hold UndefinedTimeZoneInfo until parsed zone lines replace them.
            for (int i = 41; i < aspenTimeZoneSet.Length; i++)
            {
                aspenTimeZoneSet[i] = AM.SelreVel.Core.API.TimeServices.AspenTimeZoneInfo.UndefinedTimeZoneInfo;
            }

            //
            // Setting the 'local' Aspen TZ. Note that this is just a setup for the "local" spot, its orginal bias is somewhat
            // meaningless. Later on, this will be repopulated with the actual values from the server's timezone object, so
            // the bias will be correct.  Also, this will be Z00 when ever the computer in question contacts the server.
            //
            aspenTimeZoneSet[0] = new AM.SelreVel.Core.API.TimeServices.AspenTimeZoneInfo(0, -1 * SERVER_BIAS_OFFSET, -1, "Z00", "Z00", "");
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Runs even when setup threw part of the way through.
                if (resourceMgr != null)
                {
                   resourceMgr.ReleaseAllResources();
                }                    
            }

        }

        /// <summary>
        /// Rebuilds slot 0 from the first slot, counting up from 1, whose base offset and daylight
        /// support match the local machine zone. It copies that zone's number, offset, rule and
        /// summer time but names the entry Z00. With no match, slot 0 gets zone 0 and offset 0.
        /// </summary>
        void SetLocalTZArrayZero()
        {
            TimeZoneInfo tz = TimeZoneInfo.Local;
            // The offset is taken in minutes from hours and minutes and then made positive, so
            // UTC-05:00 and UTC+05:00 both compare as 300.
            int baseUTCOffset = ((tz.BaseUtcOffset.Hours * 60) + tz.BaseUtcOffset.Minutes);
            if (baseUTCOffset < 0)
            {
                baseUTCOffset *= -1;
            }

            // Try to find a matching one of the Aspen TZ's to create the "local" Aspen TZ. This is nice if
            // it is directly available. But to really get it right we have to contact the server ....
            for (int i = 1; i < aspenTimeZoneSet.Length; i++)
            {
                AM.SelreVel.Core.API.TimeServices.AspenTimeZoneInfo tzInfo = aspenTimeZoneSet[i];
                // Slots above 40 are compared too. The lowest-numbered slot that matches is the
                // one copied.
                if ((baseUTCOffset == tzInfo.BaseUtcOffset) && (tz.SupportsDaylightSavingTime == tzInfo.ObservesDaylightTime))
                {
                    aspenTimeZoneSet[0] = new AM.SelreVel.Core.API.TimeServices.AspenTimeZoneInfo(
                            tzInfo.AspenTimeZone, tzInfo.BaseUtcOffset, tzInfo.SummerRule, "Z00", "Z00", "");
                    // Copied separately because the constructor takes only the rule number, not
                    // the rule itself.
                    aspenTimeZoneSet[0].SummerTime = tzInfo.SummerTime;
                    return;
                }
            }

            // a total miss
            aspenTimeZoneSet[0] = new AM.SelreVel.Core.API.TimeServices.AspenTimeZoneInfo(
                0, 0, -1, "Z00", "Z00", "");
        }

        /// <summary>
        /// Starts a new buffer when none exists or the sequence number is higher, appends when it
        /// equals the current number, and rejects older numbers by returning false. Example: pieces
        /// tagged 5, 5, 6 leave only the text tagged 6, and a later piece tagged 5 returns false.
        /// </summary>
        internal bool AppendTimeZoneTextInfo(int sequenceNumber, string timeZoneTextInfo)
        {
            if ((tzTextInfo == null) || sequenceNumber > buildSequenceNumber)
            {
                buildSequenceNumber = sequenceNumber;
                tzTextInfo = new StringBuilder();
            }
            else if (sequenceNumber < buildSequenceNumber)
            {
                return false;
            }

            tzTextInfo.Append(timeZoneTextInfo);

            return true;
        }

        /// <summary>
        /// Parses the collected text line by line. Zone lines take effect as they are read, but
        /// summer rules are gathered first and attached only after the loop, so a rule may be
        /// defined before or after the zones that use it.
        /// </summary>
        internal void CompleteTimeZoneTextInfo()
        {
            ResourceManager resourceMgr = null;

            try
            {
                resourceMgr = new ResourceManager(typeof(TimeZoneInfoCollection));

                Regex tzStdRegex = new Regex(@"\s*(?<atz>\d+)\s+(?<bias>\d+)\s+(?<stdName>\S{1,4})");
                // This pattern extends tzStdRegex, so it must be tried first: any line it matches
                // also matches the shorter pattern.
                Regex tzStdDaylightRegex = new Regex(@"\s*(?<atz>\d+)\s+(?<bias>\d+)\s+(?<stdName>\S{1,4})\s+(?<srule>\d+)\s+(?<dstName>\S{1,4})");
                // A SUMMER header starts rule defNum. The date lines that follow belong to it
                // until a zone line ends the block.
                Regex tzSummerRegex = new Regex(@"\s*SUMMER\s*(?<defNum>\d+)");
                // Matches two date-times, each written as month/day/year hour:minute, e.g. 4/2/06
                // 2:00 10/29/06 2:00.
                Regex tzSummerDateRegex = new Regex(@"\s*(?<month1>\d+)\s*/\s*(?<day1>\d+)\s*/\s*(?<year1>\d+)\s*(?<hour1>\d+)\s*:\s*(?<min1>\d+)" +
                                                    @"\s*(?<month2>\d+)\s*/\s*(?<day2>\d+)\s*/\s*(?<year2>\d+)\s*(?<hour2>\d+)\s*:\s*(?<min2>\d+)");

                // When nothing was appended, this stays null and Regex.Split throws
                // ArgumentNullException. The outer catch then ends the call with no change to the
                // table.
                string summerDefiniion = null;
                if (tzTextInfo != null)
                {
                    summerDefiniion = tzTextInfo.ToString();
                }

                bool inSummerTimeDef = false;
                int summerTimeDefinitionNum = -1;

                IDictionary<int, AspenSummerTime> aspenSummerTimeSet = new Dictionary<int, AspenSummerTime>();

                // TzArray Definition are CONTIGIOUS with no delimeter
                // The splitting expression above picks off Line Breaks AND Carraige returns
                foreach (string t_line in Regex.Split(summerDefiniion, "\r\n"))
                {
                    string line = t_line.Trim();
                    // The asterisk is searched for in the untrimmed line, and everything from it
                    // on is dropped, e.g. "5 900 EST * note" becomes "5 900 EST".
                    int x = t_line.IndexOf("*");
                    if (x >= 0)
                    {
                        line = t_line.Substring(0, x).Trim();
                    }

                    if (line.Length <= 0)
                    {
                        continue;
                    }

                    // A header only sets the current rule number. Date lines that appear outside a
                    // SUMMER block fall through to the zone patterns.
                    if (tzSummerRegex.IsMatch(line))
                    {
                        inSummerTimeDef = true;
                        Match tzSummerMatch = tzSummerRegex.Match(line);
                        summerTimeDefinitionNum = int.Parse(tzSummerMatch.Groups["defNum"].ToString());
                    }
                    else if (inSummerTimeDef && tzSummerDateRegex.IsMatch(line))
                    {
                        Match tzSummerDateMatch = tzSummerDateRegex.Match(line);
                        int mon1 = int.Parse(tzSummerDateMatch.Groups["month1"].ToString());
                        int day1 = int.Parse(tzSummerDateMatch.Groups["day1"].ToString());
                        int yr1 = int.Parse(tzSummerDateMatch.Groups["year1"].ToString());
                        int hr1 = int.Parse(tzSummerDateMatch.Groups["hour1"].ToString());
                        int mn1 = int.Parse(tzSummerDateMatch.Groups["min1"].ToString());

                        // If the year is less than 1900, just see that it maps between 1950 and 2050, because
                        // the workstation time zone wants to convert to a "governement time server" in that range.
                        if (yr1 < 1900)
                        {
                            // Years below 50 move into the 2000s and years from 50 to 1899 get
                            // 1900 added: 06 gives 2006, and 98 gives 1998.
                            if (yr1 < 50)
                            {
                                yr1 += 2000;
                            }
                            else
                            {
                                yr1 += 1900;
                            }
                        }

                        // An impossible date, such as month 13, throws here. The outer catch then
                        // stops the whole parse: zones already read stay, but no rules are
                        // attached and slot 0 is not rebuilt.
                        DateTime dt1 = new DateTime(yr1, mon1, day1, hr1, mn1, 0);

                        int mon2 = int.Parse(tzSummerDateMatch.Groups["month2"].ToString());
                        int day2 = int.Parse(tzSummerDateMatch.Groups["day2"].ToString());
                        int yr2 = int.Parse(tzSummerDateMatch.Groups["year2"].ToString());
                        int hr2 = int.Parse(tzSummerDateMatch.Groups["hour2"].ToString());
                        int mn2 = int.Parse(tzSummerDateMatch.Groups["min2"].ToString());

                        // If the year is less than 1900, just see that it maps between 1950 and 2050, because
                        // the workstation time zone wants to convert to a "governement time server" in that range.
                        if (yr2 < 1900)
                        {
                            if (yr2 < 50)
                            {
                                yr2 += 2000;
                            }
                            else
                            {
                                yr2 += 1900;
                            }
                        }

                        DateTime dt2 = new DateTime(yr2, mon2, day2, hr2, mn2, 0);

                        // A range whose second date is earlier is swapped and marked -60 instead
                        // of 60. For example, 10/29/06 followed by 4/2/06 is stored as April to
                        // October with -60.
                        int summerMinOffset = 60;
                        if (dt2.Ticks < dt1.Ticks)
                        {
                            DateTime tmpDt = dt2;
                            dt2 = dt1;
                            dt1 = tmpDt;
                            summerMinOffset = -60;
                        }

                        AspenSummerTime aSummerTime = null;
                        // Only the first date line of a rule creates it, so that line's order
                        // alone sets summerMinOffset for every later range of the same rule.
                        if (aspenSummerTimeSet.ContainsKey(summerTimeDefinitionNum))
                        {
                            aSummerTime = aspenSummerTimeSet[summerTimeDefinitionNum];
                        }
                        else
                        {
                            aSummerTime = new AspenSummerTime(summerTimeDefinitionNum, summerMinOffset);
                            aspenSummerTimeSet.Add(summerTimeDefinitionNum, aSummerTime);
                        }
                        aSummerTime.addDateRange(dt1, dt2);
                    }
                    else if (tzStdDaylightRegex.IsMatch(line))
                    {
                        // A zone line ends any open SUMMER block, so date lines after it no longer
                        // belong to a rule.
                        inSummerTimeDef = false;

                        Match tzStdDaylightMatch = tzStdDaylightRegex.Match(line);
                        int bias = int.Parse(tzStdDaylightMatch.Groups["bias"].ToString());
                        // Applies the same shift as the predefined table: a bias of 900 becomes
                        // 300, and 600 becomes 0.
                        bias -= SERVER_BIAS_OFFSET;

                        int atz = int.Parse(tzStdDaylightMatch.Groups["atz"].ToString());
                        int srule = int.Parse(tzStdDaylightMatch.Groups["srule"].ToString());
                        string stdName = tzStdDaylightMatch.Groups["stdName"].ToString();
                        string dstName = tzStdDaylightMatch.Groups["dstName"].ToString();
                        // Overwrites the slot for atz, including predefined slots. Numbers above
                        // 100 are ignored.
                        AddAspenTZInfo(atz, bias, srule, stdName, dstName, CityResourceName(atz, resourceMgr));
                    }
                    else if (tzStdRegex.IsMatch(line))
                    {
                        inSummerTimeDef = false;

                        Match tzStdMatch = tzStdRegex.Match(line);
                        int bias = int.Parse(tzStdMatch.Groups["bias"].ToString());
                        bias -= SERVER_BIAS_OFFSET;

                        int atz = int.Parse(tzStdMatch.Groups["atz"].ToString());
                        string stdName = tzStdMatch.Groups["stdName"].ToString();
                        // A standard-only zone gets rule -1 and a null daylight name.
                        AddAspenTZInfo(atz, bias, -1, stdName, null, CityResourceName(atz, resourceMgr));
                    }
                }

                foreach (KeyValuePair<int, AspenSummerTime> pair in aspenSummerTimeSet)
                {
                    // look for any aspen time zones that is using the dst rule in the aspenSummerTimeSet and put a reference to it in that aspen timezone
                    int dstRuleNumber = pair.Key;
                    AspenSummerTime dstRule = pair.Value;
                    // Visits slots 0 through 99 and links every zone whose rule number equals the
                    // key. Zones with rule -1 never match.
                    for (int i = 0; i < MAX_POSSIBLE_TIMEZONE; i++)
                    {
                        if ( aspenTimeZoneSet[i] != null )
                        {
                           if ( aspenTimeZoneSet[i].SummerRule == dstRuleNumber)
                           {
                              aspenTimeZoneSet[i].SummerTime = dstRule;
                           }
                        }
                    }
                }

                //
                // Patch up the index 0 Z00 local timezone to match the server we are currently connected to
                //
                SetLocalTZArrayZero();

                // Cleared only after a successful parse, so the next AppendTimeZoneTextInfo starts
                // a new buffer whatever its sequence number.
                tzTextInfo = null;
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Numbers above 100 are dropped without notice. There is no lower bound check, so a
        /// negative number throws IndexOutOfRangeException.
        /// </summary>
        private void AddAspenTZInfo(int aspenTimeZone, int baseUTCOffset, int summerRule, string stdName, string dstName, string cityName)
        {
            if (aspenTimeZone > MAX_POSSIBLE_TIMEZONE)
            {
                return;
            }

            AspenTimeZoneInfo newAtzi = new AspenTimeZoneInfo(aspenTimeZone, baseUTCOffset, summerRule, stdName, dstName, cityName);
            aspenTimeZoneSet[aspenTimeZone] = newAtzi;
        }

        /// <summary>
        /// Upper-cases both sides and scans the slots from 0, testing the daylight and standard
        /// names before Name. The first hit wins, so "z00" finds slot 0.
        /// </summary>
        public AspenTimeZoneInfo FindTimeZoneByName(string timeZoneName)
        {
            if (timeZoneName == null || timeZoneName == "")
                return null;

            timeZoneName = timeZoneName.ToUpper();

            foreach (AspenTimeZoneInfo atzi in aspenTimeZoneSet)
            {
                // first check for dst or std cuz its quicker
                if (atzi.DstName.ToUpper().Equals(timeZoneName) || atzi.StdName.ToUpper().Equals(timeZoneName))
                    return atzi;
                else if (atzi.Name.ToUpper().Equals(timeZoneName))
                    return atzi;
            }

            return null;
        }

        /// <summary>
        /// An out-of-range number, e.g. -1 or 101, falls back to slot 0, which holds the local Z00
        /// entry rather than a fixed offset of 0.
        /// </summary>
        public AspenTimeZoneInfo GetAspenTimeZone(int timeZoneNumber)
        {
            // if the number is out of bounds, return UTC (0)
            if (timeZoneNumber < 0 || timeZoneNumber >= NumAspenTimeZones)
                timeZoneNumber = 0;

            return aspenTimeZoneSet != null ? aspenTimeZoneSet[timeZoneNumber] : null;
        }

        public int NumAspenTimeZones
        {
            get
            {
                // The count is 101 once the instance is constructed, and 0 only if the array was
                // never allocated.
                return (aspenTimeZoneSet != null) ? aspenTimeZoneSet.Length : 0;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("AspenTimeZones count=" + aspenTimeZoneSet.Length.ToString() + "\n");
            // Writes one line per slot, all 101 of them, undefined ones included.
            foreach (AspenTimeZoneInfo atzi in aspenTimeZoneSet)
            {
                sb.Append(atzi + "\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The index equals the zone number, and slot 0 is the local Z00 entry.
        /// </summary>
        AspenTimeZoneInfo[] aspenTimeZoneSet;

        /// <summary>
        /// Holds the sequence number of the text now being collected. Pieces with a lower number
        /// are rejected.
        /// </summary>
        public Int32 buildSequenceNumber;
        public bool isInitial = false;
        /// <summary>
        /// Static, so it is shared by every instance. It is null between builds.
        /// </summary>
        static StringBuilder tzTextInfo = null;

    }
}
