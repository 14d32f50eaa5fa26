using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Resources;

using SelreVel.Core.API.Main;
using SelreVel.Core.API.TimeServices;
using SelreVel.Logging;

namespace SelreVel.Core.TimeServices
{
    /// ===--------------------------------------------------------------------===
    ///<summary>
    /// Handle the time zone information that has been gathered
    /// from the Peer Time server(s)...
    /// </summary>
    /// ===--------------------------------------------------------------------===
    //
    internal sealed class TimeZoneInfoCollection
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Indexed directly by ATZ number. Slot 0 is the default zone picked from the local clock,
        /// and slots 1..MAX_POSSIBLE_TIMEZONE hold the zones.
        /// </summary>
        AspenTimeZoneInfo[] aspenTimeZoneSet;
        /// <summary>
        /// Static, so the piecewise text being assembled is shared by every instance. The sequence
        /// number that guards it is per instance.
        /// </summary>
        static StringBuilder tzTextInfo = null;
        int buildSequenceNumber = 0;
        
        //
        // Keep this consistent with what OPC does for timezone info (if possible)
        //
        internal const int SERVER_BIAS_OFFSET = 600;
        /// <summary>
        /// Slots 1..27 are the default ATZ set, 28..40 are the named standard set, and 41..100 are
        /// only filled if the server sends them.
        /// </summary>
        internal const int MAX_STANDARD_ONLY_TIMEZONE = 27;
        internal const int MAX_PREDEFINED_TIMEZONE = 40;
        internal const int MAX_POSSIBLE_TIMEZONE = 100;

        /// <summary>
        /// Private constructor 
        /// </summary>
        private
            TimeZoneInfoCollection()
        {
            try
            {
                // The array is MAX_POSSIBLE_TIMEZONE+1 long (101 slots), so ATZ number 100 is a
                // valid index alongside the reserved slot 0.
                aspenTimeZoneSet = new AspenTimeZoneInfo[MAX_POSSIBLE_TIMEZONE+1];

                //
                // Set the default time zones to the generic time zones.
                //
                SetDefaultTimeZones();
            }
            catch (Exception ex)
            {
                log.Error("Can't initialize timeZoneInfo:" + ex, ex);
            }
        }

        /// <summary>
        ///  This method uses a resource key to get the standard name from a resource file. This method is used
        /// with the AddAspenTZInfo method to initialize the standard names.
        ///  </summary>
        ///<param name="tzNumber">the index of time zone information (the ATZ line)</param>
        ///<param name="resourceMgr">the resource manager for the set of timezone info</param> 
        ///<returns> the standard name (or empty string if not found)</returns>
        private string StandardResourceName(int tzNumber, ResourceManager resourceMgr)
        {
            // Peer actually refers to these as standard abbreviations...
            string resourceString;
            // The resource key is built from the ATZ number, e.g. 5 gives
            // "TZ.5.StandardShortName". A missing key yields "" rather than null, so the name
            // fields can be upper-cased and compared later.
            resourceString = resourceMgr.GetString("TZ." + tzNumber.ToString() + ".StandardShortName", UberMgr.Instance.UICultureInfo);
            if (resourceString == null)
            {
                return "";
            }
            else
            {
                return resourceString;
            }
        }

        /// <summary>
        ///  This method uses a resource key to get the daylight savings time name from a resource file. This method is used
        /// with the AddAspenTZInfo method to initialize the daylight savings time names.
        ///  </summary>
        ///<param name="tzNumber">the index of time zone information (the ATZ line)</param>
        ///<param name="resourceMgr">the resource manager for the set of timezone info</param> 
        ///<returns> the daylight savings time name (or empty string if not found)</returns>
        ///
        private string DaylightResourceName(int tzNumber, ResourceManager resourceMgr)
        {
            // Peer actually refers to these as daylight abbreviations...
            string resourceString;
            // Same key scheme as the standard name, with the suffix ".DaylightShortName".
            resourceString = resourceMgr.GetString("TZ." + tzNumber.ToString() + ".DaylightShortName", UberMgr.Instance.UICultureInfo);
            if (resourceString == null)
            {
                return "";
            }
            else
            {
                return resourceString;
            }
        }

        /// <summary>
        /// This method uses a resource key to get the city name from a resource file. This method is used
        /// with the AddAspenTZInfo method to initialize the city names.
        /// </summary>
        /// <param name="tzNumber">the index of time zone information (the ATZ line)</param>
        /// <param name="resourceMgr">the resource manager for the set of timezone info</param>
        /// <returns>the city name or empty string if not found</returns>
        private string CityResourceName(int tzNumber, ResourceManager resourceMgr)
        {
            // Same key scheme, with the suffix ".CityName". Also used for server-sent zones, whose
            // city names come only from resources.
            string resourceString = resourceMgr.GetString("TZ." + tzNumber.ToString() + ".CityName", UberMgr.Instance.UICultureInfo);
            if (resourceString == null)
            {
                return "";
            }
            else
            {
                return resourceString;
            }
        }

		/// <summary>
		/// Set the default time zones into the timezoneSet.
		/// </summary>
		private void SetDefaultTimeZones()
		{
            // Declared outside the try so the finally block can release it even if a call partway
            // through throws.
            ResourceManager resourceMgr = null;

            try
            {
                // The time zones come from the default ATZ on the
                // peer server, a standard set of time zones from Peer and
                // database driven time zones from Peer.
                // All other sets should be empty (but if not, not important...)
                //

                resourceMgr = new ResourceManager(typeof(TimeZoneInfoCollection));
                // Default ATZ set...
                AddAspenTZInfo(01, -SERVER_BIAS_OFFSET, -1,		StandardResourceName(1, resourceMgr),		DaylightResourceName(1, resourceMgr),		                        CityResourceName(1, resourceMgr));
                // Offsets are in minutes from UTC, e.g. -540 is UTC-9:00 and 210 is UTC+3:30. A
                // summer rule of -1 means the zone has no daylight rule.
                AddAspenTZInfo(02, -540, -1,                    StandardResourceName(2, resourceMgr),		DaylightResourceName(2, resourceMgr),		                        CityResourceName(2, resourceMgr));
                AddAspenTZInfo(03, -480, -1,                    StandardResourceName(3, resourceMgr),		DaylightResourceName(3, resourceMgr),		                        CityResourceName(3, resourceMgr));
                AddAspenTZInfo(04, -420, -1,                    StandardResourceName(4, resourceMgr),		DaylightResourceName(4, resourceMgr),		                        CityResourceName(4, resourceMgr));
                AddAspenTZInfo(05, -360, -1,                    StandardResourceName(5, resourceMgr),		DaylightResourceName(5, resourceMgr),		                        CityResourceName(5, resourceMgr));
                AddAspenTZInfo(06, -300, -1,                    StandardResourceName(6, resourceMgr),		DaylightResourceName(6, resourceMgr),		                        CityResourceName(6, resourceMgr));
                AddAspenTZInfo(07, -240, -1,                    StandardResourceName(7, resourceMgr),		DaylightResourceName(7, resourceMgr),		                        CityResourceName(7, resourceMgr));
                AddAspenTZInfo(08, -180, -1,                    StandardResourceName(8, resourceMgr),		DaylightResourceName(8, resourceMgr),		                        CityResourceName(8, resourceMgr));
                AddAspenTZInfo(09, -120, -1,                    StandardResourceName(9, resourceMgr),		DaylightResourceName(9, resourceMgr),		                        CityResourceName(9, resourceMgr));
                AddAspenTZInfo(10,  -60, -1,                    StandardResourceName(10, resourceMgr),		DaylightResourceName(10, resourceMgr),		                        CityResourceName(10, resourceMgr));
                AddAspenTZInfo(11,    0, -1,                    StandardResourceName(11, resourceMgr),		DaylightResourceName(11, resourceMgr),		                        CityResourceName(11, resourceMgr));
                AddAspenTZInfo(12,   60, -1,                    StandardResourceName(12, resourceMgr),		DaylightResourceName(12, resourceMgr),		                        CityResourceName(12, resourceMgr));
                AddAspenTZInfo(13,  120, -1,                    StandardResourceName(13, resourceMgr),		DaylightResourceName(13, resourceMgr),		                        CityResourceName(13, resourceMgr));
                AddAspenTZInfo(14,  180, -1,                    StandardResourceName(14, resourceMgr),		DaylightResourceName(14, resourceMgr),		                        CityResourceName(14, resourceMgr));
                AddAspenTZInfo(15,  210, -1,                    StandardResourceName(15, resourceMgr),		DaylightResourceName(15, resourceMgr),		                        CityResourceName(15, resourceMgr));
                AddAspenTZInfo(16,  240, -1,                    StandardResourceName(16, resourceMgr),		DaylightResourceName(16, resourceMgr),		                        CityResourceName(16, resourceMgr));
                AddAspenTZInfo(17,  300, -1,                    StandardResourceName(17, resourceMgr),		DaylightResourceName(17, resourceMgr),		                        CityResourceName(17, resourceMgr));
                AddAspenTZInfo(18,  330, -1,                    StandardResourceName(18, resourceMgr),		DaylightResourceName(18, resourceMgr),		                        CityResourceName(18, resourceMgr));
                AddAspenTZInfo(19,  360, -1,                    StandardResourceName(19, resourceMgr),		DaylightResourceName(19, resourceMgr),		                        CityResourceName(19, resourceMgr));
                AddAspenTZInfo(20,  420, -1,                    StandardResourceName(20, resourceMgr),		DaylightResourceName(20, resourceMgr),		                        CityResourceName(20, resourceMgr));
                AddAspenTZInfo(21,  480, -1,                    StandardResourceName(21, resourceMgr),		DaylightResourceName(21, resourceMgr),		                        CityResourceName(21, resourceMgr));
                AddAspenTZInfo(22,  540, -1,                    StandardResourceName(22, resourceMgr),		DaylightResourceName(22, resourceMgr),		                        CityResourceName(22, resourceMgr));
                AddAspenTZInfo(23,  570, -1,                    StandardResourceName(23, resourceMgr),		DaylightResourceName(23, resourceMgr),		                        CityResourceName(23, resourceMgr));
                AddAspenTZInfo(24,  600, -1,                    StandardResourceName(24, resourceMgr),		DaylightResourceName(24, resourceMgr),		                        CityResourceName(24, resourceMgr));
                AddAspenTZInfo(25,  660, -1,                    StandardResourceName(25, resourceMgr),		DaylightResourceName(25, resourceMgr),		                        CityResourceName(25, resourceMgr));
                AddAspenTZInfo(26,  720, -1,                    StandardResourceName(26, resourceMgr),		DaylightResourceName(26, resourceMgr),		                        CityResourceName(26, resourceMgr));
                AddAspenTZInfo(27,  780, -1,                    StandardResourceName(27, resourceMgr),		DaylightResourceName(27, resourceMgr),		                        CityResourceName(27, resourceMgr));

                // Any other codes for time zones and their names should
                // be the codes in the standard time zone set...these should be a master list for
                // the server...
                AddAspenTZInfo(28,    0, -1,                    StandardResourceName(28, resourceMgr),      DaylightResourceName(28, resourceMgr),                              CityResourceName(28, resourceMgr));
                // Entries 28..40 start with a zero offset. Real offsets only arrive when the
                // server sends matching ATZ lines.
                AddAspenTZInfo(29,    0, -1,                    StandardResourceName(29, resourceMgr),      DaylightResourceName(29, resourceMgr),                              CityResourceName(29, resourceMgr));
                AddAspenTZInfo(30,    0, -1,                    StandardResourceName(130, resourceMgr),     DaylightResourceName(30, resourceMgr),                              CityResourceName(30, resourceMgr));
                AddAspenTZInfo(31,    0, -1,                    StandardResourceName(31, resourceMgr),      DaylightResourceName(31, resourceMgr),                              CityResourceName(31, resourceMgr));
                AddAspenTZInfo(32,    0, -1,                    StandardResourceName(32, resourceMgr),      DaylightResourceName(32, resourceMgr),                              CityResourceName(32, resourceMgr));
                AddAspenTZInfo(33,    0, -1,                    StandardResourceName(33, resourceMgr),      DaylightResourceName(33, resourceMgr),                              CityResourceName(33, resourceMgr));
                AddAspenTZInfo(34,    0, -1,                    StandardResourceName(34, resourceMgr),      DaylightResourceName(34, resourceMgr),                              CityResourceName(34, resourceMgr));
                AddAspenTZInfo(35,    0, -1,                    StandardResourceName(35, resourceMgr),      DaylightResourceName(35, resourceMgr),                              CityResourceName(35, resourceMgr));
                AddAspenTZInfo(36,    0, -1,                    StandardResourceName(36, resourceMgr),      DaylightResourceName(36, resourceMgr),                              CityResourceName(36, resourceMgr));
                AddAspenTZInfo(37,    0, -1,                    StandardResourceName(37, resourceMgr),      DaylightResourceName(37, resourceMgr),                              CityResourceName(37, resourceMgr));
                AddAspenTZInfo(38,    0, -1,                    StandardResourceName(38, resourceMgr),      DaylightResourceName(38, resourceMgr),                              CityResourceName(38, resourceMgr));
                AddAspenTZInfo(39,    0, -1,                    StandardResourceName(39, resourceMgr),      DaylightResourceName(39, resourceMgr),                              CityResourceName(39, resourceMgr));
                AddAspenTZInfo(40,    0, -1,                    StandardResourceName(40, resourceMgr),      DaylightResourceName(40, resourceMgr),                              CityResourceName(40, resourceMgr));

                // Pre-initialize time zone definitions for any time zones that
                // might be coming from the server.  This list may be up to
                // 100 time zones, so we pre-initialize that many here.

                // The time zones after the SERVER_OFFSET (40) are unused by Peer...
                // ... however, if any are undefined, then fake an empty time zone entry for
                // those timezones...
                for (int i = 41; i < aspenTimeZoneSet.Length; i++)
                {
                    // Every slot above 40 gets the same shared UndefinedTimeZoneInfo object, so no
                    // slot in that range is null until the server overwrites it.
                    aspenTimeZoneSet[i] = AspenTimeZoneInfo.UndefinedTimeZoneInfo;
                }
                // This is the initial default entry, using the server-side offset of
                // -SERVER_BIAS_OFFSET. SetLocalTZArrayZero replaces it once server data has been
                // processed.
                aspenTimeZoneSet[0] = new AspenTimeZoneInfo(0, -SERVER_BIAS_OFFSET, -1, "Z00", "Z00", "");
            }
            catch (Exception ex)
            {
                // Any failure is only logged, which can leave later slots unset (null).
                log.Error(ex, ex);
            }
		    finally
		    {
			    // The manager is created per call, so its cached resource sets are dropped here on
			    // both the success and failure paths.
			    if(resourceMgr != null)
				    resourceMgr.ReleaseAllResources();
		    }
		}

        /// <summary>
        /// Rebuilds slot 0 from the first zone whose offset and daylight support match the local
        /// machine.
        /// </summary>
        private void SetLocalTZArrayZero()
        {
            TimeZoneInfo localInfo = TimeZoneInfo.Local;
            // The local base offset is converted to minutes, e.g. UTC-5:30 gives -330. The signed
            // value is kept for the comparison, so +330 and -330 are distinct.
            int localUTCTwosComplement = localInfo.BaseUtcOffset.Hours*60+localInfo.BaseUtcOffset.Minutes;
            int localUTCOffsetMinutes = localUTCTwosComplement;
            if (localUTCTwosComplement < 0)
            {
                // Flip sign back to positive...
                localUTCTwosComplement *= -1;
            }
            // Find the closest match...
			for (int i = 1; i < aspenTimeZoneSet.Length; i++)
			{
                // Starts at 1 so the default slot is never matched against itself. Slots are
                // scanned in index order, so the lowest matching ATZ number wins.
                AspenTimeZoneInfo atzi = aspenTimeZoneSet[i];
                // Both the offset and whether daylight time is observed must agree. A same-offset
                // zone with a different daylight setting is skipped.
                if (localUTCOffsetMinutes == atzi.BaseUtcOffset
                    && localInfo.SupportsDaylightSavingTime == atzi.ObservesDaylightTime)
			    {
                    aspenTimeZoneSet[0] = new AspenTimeZoneInfo(atzi.AspenTimeZone,
                                                                atzi.BaseUtcOffset,
                                                                atzi.SummerRule,
                                                                "Z00",
                                                                "Z00",
                                                                "");

                    // The constructor takes no summer time, so the matched zone's date ranges are
                    // copied across separately.
                    aspenTimeZoneSet[0].SummerTime = atzi.SummerTime;
                    log.Info("Setting default time zone to " + aspenTimeZoneSet[0]);
                    // Returns on the first match, so the fallback below is reached only when no
                    // slot matches.
                    return;
			    }
			}
            // set it to Z00
            log.Info("Default time zone not found, setting to " + aspenTimeZoneSet[0]);
            // The fallback is a zero offset with no summer rule. It is logged before assignment,
            // so the log shows the previous default.
            aspenTimeZoneSet[0] = new AspenTimeZoneInfo(0, 0, -1, "Z00", "Z00", "");
		}

        /// <summary>
        /// tzTextInfo is a static variable shared between various time time zone information messages
        /// that may or may not come in order from the time server. This method insures that the
        /// tzTextInfo string is built in the correct order. Once all the strings have been collected,
        /// the CompleteTimeZoneTextInfo method is called to deal with the ATZ lines data.
        /// </summary>
        ///<param name="sequenceNumber"> sequenceNumber of the AppendTimeZoneInfo message</param>
        ///<param name="timeZoneTextInfo"> text corresponding to the particular AppendTimeZoneInfo message</param>
        ///<returns> true if tzTextInfo was updated or false if sequenceNumber in message is obsolete</returns> 
        internal bool AppendTimeZoneTextInfo(int sequenceNumber, string timeZoneTextInfo)
        {
            // A first piece or a higher sequence number starts a new buffer. An equal number
            // appends to the current one, and a lower number is dropped unchanged.
            if (tzTextInfo == null || sequenceNumber > buildSequenceNumber)
            {
                // high sequence number...clear the time zone info buffer...
                buildSequenceNumber = sequenceNumber;
                tzTextInfo = new StringBuilder();
            }
            else if (sequenceNumber < buildSequenceNumber)
            {
                // we're ignoring missing sequenced packets for now...
                return false;
            }
            // Pieces with the same sequence number are concatenated in the order they arrive here.
            tzTextInfo.Append(timeZoneTextInfo);
            return true;
        }

        /// <summary>
        /// This method completes the tzTextInfo after all the pieces have been collected. Now that the
        /// complete string of ATZ lines has been compiled, it is parsed to split out related data into
        /// distinct lines.
        /// </summary>
        internal void CompleteTimeZoneTextInfo()
        {
            ResourceManager resourceMgr = null;
            // hasATZ and hasATZwDST are always assigned before use, so they need no initial value.
            Regex hasATZ;
            Regex hasATZwDST;
            Regex hasSUMMER = null;
            Regex hasSummerDates = null;
            string[] multilines;
            try
            {
                resourceMgr = new ResourceManager(typeof(TimeZoneInfoCollection));
                // Regex for ...
                //  ATZ 999 999 XXX
                hasATZ = new Regex("\\s*(?<atz>\\d+)\\s+(?<bias>\\d+)\\s+(?<stdName>\\S{1,4})");
                //  ATZ 999 999 XXX 999 YYY
                hasATZwDST = new Regex("\\s*(?<atz>\\d+)\\s+(?<bias>\\d+)\\s+(?<stdName>\\S{1,4})\\s+(?<srule>\\d+)\\s+(?<dstName>\\S{1,4})");
                //  SUMMER   999
                hasSUMMER = new Regex("\\s*SUMMER\\s*(?<defNum>\\d+)");
                // mm/dd/yyyy hh:mm mm/dd/yyyy hh:mm
                hasSummerDates = new Regex("\\s*(?<month1>\\d+)\\s*/\\s*(?<day1>\\d+)\\s*/\\s*(?<year1>\\d+)\\s*(?<hour1>\\d+)\\s*:\\s*(?<min1>\\d+)" +
                                     "\\s*(?<month2>\\d+)\\s*/\\s*(?<day2>\\d+)\\s*/\\s*(?<year2>\\d+)\\s*(?<hour2>\\d+)\\s*:\\s*(?<min2>\\d+)");

                // Throws if no piece has been appended since the last completion. The catch block
                // below then only logs the error.
                string sb = tzTextInfo.ToString();
                // Note: the ToString is necessary as truly weird
                // things happen when you try to split a StringBuilder...

                // parse the ATZ lines and summer time definitions...
                multilines = Regex.Split(sb, "\r\n");
                // Date lines are accepted only after a SUMMER header, and only until the next ATZ
                // line ends that block.
                bool processingDST = false;
                // Stays -1 until the first SUMMER header is seen.
                int currentDefID = -1;

                IDictionary<int, AspenSummerTime> ASTs = new Dictionary<int, AspenSummerTime>();

                for (int i = 0; i < multilines.Length; i++)
                {
                    string traceLine = multilines[i];
                    string lineToProcess = traceLine.Trim();
                    
                    // check for remark...
                    int remarkIndex = traceLine.IndexOf("*");
                    // Everything from the first '*' onward is a remark. The index is taken on the
                    // untrimmed line, so the substring is trimmed again.
                    if (remarkIndex >= 0)
                    {
                        // strip off remark 
                        lineToProcess = traceLine.Substring(0, remarkIndex).Trim();
                    }


                    if (lineToProcess.Length == 0) // just a remark or empty line
                    {
                        continue;
                    }

                    // SUMMER is tested first because its header would not otherwise be recognised
                    // before the date and ATZ patterns.
                    if (hasSUMMER.IsMatch(lineToProcess))
                    {
                        processingDST = true;
                        // Later date lines attach to this definition number until another SUMMER
                        // line or an ATZ line appears.
                        currentDefID = Int32.Parse(hasSUMMER.Match(lineToProcess).Groups["defNum"].ToString());
                    }
                    else if (processingDST && hasSummerDates.IsMatch(lineToProcess))
                    {
                        Match m2 = hasSummerDates.Match(lineToProcess);
                        int sMonth = Int32.Parse(m2.Groups["month1"].ToString());
                        int sDay = Int32.Parse(m2.Groups["day1"].ToString());
                        int sYear = Int32.Parse(m2.Groups["year1"].ToString());
                        int sHour = Int32.Parse(m2.Groups["hour1"].ToString());
                        int sMinute = Int32.Parse(m2.Groups["min1"].ToString());

                        // make a 4 digit year if it's not already one...
                        // note: there's an inherent bug in the assumed year
                        // if the year is 2 digits and greater than 50
                        // but the real date is really 1950-1999
                        if (sYear < 1900)
                        {
                            // Two-digit years pivot at 50: 07 becomes 2007 and 75 becomes 1975.
                            // Years of 1900 and above are kept as they are.
                            if (sYear < 50)
                            {
                                sYear += 2000;
                            }
                            else
                            {
                                sYear += 1900;
                            }
                        }

                        // Peer American time format is mm/dd/yyyy hh:mm
                        DateTime startTime = new DateTime(sYear, sMonth, sDay, sHour, sMinute, 0);

                        int eMonth = Int32.Parse(m2.Groups["month2"].ToString());
                        int eDay = Int32.Parse(m2.Groups["day2"].ToString());
                        int eYear = Int32.Parse(m2.Groups["year2"].ToString());
                        int eHour = Int32.Parse(m2.Groups["hour2"].ToString());
                        int eMinute = Int32.Parse(m2.Groups["min2"].ToString());

                        // make a 4 digit year if it's not already one...
                        // note: there's an inherent bug in the assumed year
                        // if the year is 2 digits and greater than 50
                        // but the real date is really 1950-1999
                        if (eYear < 1900)
                        {
                            if (eYear < 50)
                            {
                                eYear += 2000;
                            }
                            else
                            {
                                eYear += 1900;
                            }
                        }

                        // Peer American time format is mm/dd/yyyy hh:mm
                        DateTime endTime = new DateTime(eYear, eMonth, eDay, eHour, eMinute, 0);
                        // Offset of +60 minutes when the range runs forward. A reversed pair is
                        // swapped into order and recorded as -60.
                        int summerOffsetMin = 60;
                        // check for db's presumed insanity...(start time should be < endtime)
                        // switch the start and end dates if they are not correct...
                        if (endTime.Ticks < startTime.Ticks)
                        {
                            DateTime tmpdt = endTime;
                            endTime = startTime;
                            startTime = tmpdt;
                            summerOffsetMin = -60;
                        }

                        // find the right AspenSummerTimes (AST) and add the dates if you can...
                        AspenSummerTime ast = null;
                        // The summer offset is fixed by the first range seen for a definition ID.
                        // Later ranges for that ID only add dates.
                        if (!ASTs.TryGetValue(currentDefID, out ast))
                        {
                            // create a new AST...
                            ast = new AspenSummerTime(currentDefID, summerOffsetMin);
                            ASTs.Add(currentDefID, ast);
                        }
                        // Repeated SUMMER blocks with the same number accumulate ranges into one
                        // object.
                        ast.addDateRange(startTime, endTime);
                    }
                    else if (hasATZwDST.IsMatch(lineToProcess))
                    {
                        processingDST = false;
                        Match m2 = hasATZwDST.Match(lineToProcess);
                        int biasValue = Int32.Parse(m2.Groups["bias"].ToString());
                        // adjust the bias by 600 (Aspen TZ server gets HRS offset from std time zone)
                        biasValue -= SERVER_BIAS_OFFSET;
                        int atzValue = Int32.Parse(m2.Groups["atz"].ToString());
                        int dstRule = Int32.Parse(m2.Groups["srule"].ToString());
                        string stdName = m2.Groups["stdName"].ToString();
                        string dstName = m2.Groups["dstName"].ToString();
                        // The server's names replace the resource names for this slot. The city
                        // name still comes from resources by ATZ number.
                        AddAspenTZInfo(atzValue, biasValue, dstRule, stdName, dstName, CityResourceName(atzValue, resourceMgr));
                    }
                    else if (hasATZ.IsMatch(lineToProcess))
                    {
                        processingDST = false;
                        Match m2 = hasATZ.Match(lineToProcess);
                        int biasValue = Int32.Parse(m2.Groups["bias"].ToString());
                        // adjust the bias by 600 (Aspen TZ server gets HRS offset from std time zone)
                        biasValue -= SERVER_BIAS_OFFSET;
                        int atzValue = Int32.Parse(m2.Groups["atz"].ToString());
                        string stdName = m2.Groups["stdName"].ToString();
                        // A plain ATZ line has no daylight rule (-1) and passes null as the
                        // daylight name.
                        AddAspenTZInfo(atzValue, biasValue, -1, stdName, null, CityResourceName(atzValue, resourceMgr));
                    }
                }

                // now loop thru the list of summer times and get them into the AspenTimeZones
                foreach(KeyValuePair<int, AspenSummerTime> ast in ASTs)
                {
                    int key = ast.Key;
                    AspenSummerTime st = ast.Value;
                    // Scans slots 0..MAX_POSSIBLE_TIMEZONE-1. A slot is assigned every summer time
                    // whose key equals its SummerRule, so zones with rule -1 never receive one.
                    for (int i = 0; i < MAX_POSSIBLE_TIMEZONE; i++)
                    {
                        //
                        // foreach timezone, if it uses this AST, assign it
                        //
                        if ((aspenTimeZoneSet[i] != null) && (aspenTimeZoneSet[i].SummerRule == key))
                        {
                            aspenTimeZoneSet[i].SummerTime = st;
                        }
                    }
                }

                // make sure the default entries get set...
                SetLocalTZArrayZero();

                // trash the timezone info...
                tzTextInfo = null;
            }
            catch (Exception ex)
            {
                log.Error(ex, ex);
            }
        }

        private void
            AddAspenTZInfo(int aspenTimeZone,
                            int baseUTCOffset,
                            int summerRule,
                            string stdName,
                            string dstName,
                            string cityName
                            )
        {

            // ATZ numbers above MAX_POSSIBLE_TIMEZONE are silently ignored. Parsed numbers come
            // from \d+, so they are never negative.
            if (aspenTimeZone <= MAX_POSSIBLE_TIMEZONE)
            {
                AspenTimeZoneInfo atz = new AspenTimeZoneInfo(aspenTimeZone, baseUTCOffset, summerRule, stdName, dstName, cityName);
                // A later line with the same ATZ number replaces the earlier entry in that slot.
                aspenTimeZoneSet[aspenTimeZone] = atz;
            }
        }

        ///<summary>
        /// This routine finds the aspen time zone by name.
        ///</summary>
        ///
        ///   <returns><c>AspenTimeZoneInfo</c> For the time zone, or null if it is not found
        ///</returns>
        public AspenTimeZoneInfo FindTimeZoneByName(string timeZoneName)
        {
            if (timeZoneName == null || timeZoneName == "")
            {
                return null;
            }
            // Matching is case-insensitive against the daylight name, the standard name and Name,
            // and the lowest slot that matches is returned.
            timeZoneName = timeZoneName.ToUpper();
            foreach (AspenTimeZoneInfo ati in aspenTimeZoneSet)
            {
                if (ati.DstName.ToUpper().Equals(timeZoneName) ||
                    ati.StdName.ToUpper().Equals(timeZoneName) ||
                    ati.Name.ToUpper().Equals(timeZoneName)
                    )
                {
                    return ati;
                }
            }

            // didn't find it...
            return null;
        }

        public AspenTimeZoneInfo GetAspenTimeZone(int timeZoneNumber)
        {
            // Any out-of-range number falls back to the default zone in slot 0 instead of
            // throwing.
            if (timeZoneNumber < 0 || timeZoneNumber >= NumAspenTimeZones)
            {
                timeZoneNumber = 0;
            }
            if (aspenTimeZoneSet == null)
            {
                return null;
            }
            else
            {
                return aspenTimeZoneSet[timeZoneNumber];
            }
        }

        /// <summary>
        /// Counts slots (MAX_POSSIBLE_TIMEZONE+1), including slot 0 and unused slots, not the
        /// number of defined zones.
        /// </summary>
        public int NumAspenTimeZones
        {
            get
            {
                if (aspenTimeZoneSet == null)
                {
                    return 0;
                }
                else
                {
                    return aspenTimeZoneSet.Length;
                }
            }
        }

        /// <summary>
        /// The implementation of ToString.
        /// </summary>
        public override string ToString()
        {
            StringBuilder retStr = new StringBuilder("AspenTimeZones count=" + aspenTimeZoneSet.Length + "\n");

            foreach (AspenTimeZoneInfo atz in aspenTimeZoneSet)
            {
                retStr.Append(atz + "\n");
            }
            return retStr.ToString();
        }

        /// <summary>
        /// The "Singleton" instance of this class
        /// </summary>
        internal static readonly TimeZoneInfoCollection Instance
            = new TimeZoneInfoCollection();
    }
}
