/*
 * Represents a time or date value as a TIME field update, where DateTime.MinValue marks a gap and
 * the shared Gap instance stands for an unknown time. The factories turn a minute-of-day count
 * plus a calendar day into an instant through a supplied conversion to UTC. The holiday-aware
 * variant first steps back to the most recent trading day. Equality, hashing and ordering look
 * only at the stored instant, with gaps ordered before real times, while the date flag and tod
 * affect only formatting.
 */
using SelreVel.Core.API.Util;
using System;
using System.Globalization;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Holiday;
using SelreVel.Core.BaseCache.Instruments;

namespace SelreVel.Core.API.Price
{
    public sealed class TimeField : BaseFieldUpdate {
        private DateTime time;
        private bool isDateField;
        private bool isTZAdjustField = true;
        /// <summary>
        /// Stays Int32.MinValue for fields made by the public constructor; only the tod-based
        /// factory path stores a real minute count.
        /// </summary>
        private int tod = Int32.MinValue; //Starts with bad tod!

        public TimeField(DateTime time, bool isDate):base(FieldType.TIME) {
            this.time = time;
            this.isDateField = isDate;
            // Date fields are not zone adjusted, while time fields are by default.
            this.isTZAdjustField = !isDate;
        }

        private TimeField():base(FieldType.TIME) {
            // Leaves tod at Int32.MinValue and time at MinValue, so such an instance reads as a
            // gap.
            this.time = DateTime.MinValue;
        }
        /// <summary>
        /// Chains to the public constructor with isDate false, then overrides the tod and the
        /// zone-adjust flag that constructor set.
        /// </summary>
        private TimeField(int tod, bool isTZAdjust, DateTime curDate):this(curDate, false) {
            this.tod = tod;
            this.isTZAdjustField = isTZAdjust;
        }
        
        public static TimeField TimeFieldFactory(int tod, AspenTimeZoneInfo tz, bool isTZAdjust, DateTime curDate) {
            return TimeFieldFactory(tod, d => AspenTimeZoneInfo.ConvertToUTC(tz, d), isTZAdjust, curDate);
        }

        /// <summary>
        /// As above, with the trading zone given by its conversion to UTC (the program's core copy
        /// holds its own time zone class).
        /// </summary>
        public static TimeField TimeFieldFactory(int tod, Func<DateTime, DateTime> toUTC, bool isTZAdjust, DateTime curDate) {
            // tod counts minutes after midnight, so only 1 to 1439 pass; 0, negative values and
            // 1440 or more give Gap.
            if (tod >= 1440 || tod <= 0) {  //Time for this field isn't known/bad
                return Gap;
            } else {
                // A curDate that falls on the first or last representable day also yields Gap.
                if (curDate.Date == DateTime.MaxValue.Date || curDate.Date == DateTime.MinValue.Date) {
                    return Gap;
                } else {
                    // For example, tod 570 gives 09:30 on curDate's day in the trading zone,
                    // before the conversion below.
                    DateTime curDateStart = (curDate.Date).AddMinutes(tod);

                    // Convert from "trading" timezone into standard UTC time before saving in instrument...
                    curDateStart = toUTC(curDateStart);

                    return new TimeField(tod, isTZAdjust, curDateStart);
                }
            }
        }

        /// <summary>
        /// As above, on the last trading day at or before curDate: days outside the instrument's
        /// trading days of week (a DayOfWeekMap mask; 0 means every day) and its holidays are passed over.
        /// </summary>
        public static TimeField TimeFieldFactory(int tod, AspenTimeZoneInfo tz, bool isTZAdjust, DateTime curDate, int holidayID, int tradingDOWs) {
            DateTime day = curDate.Date;
            // Looks back over at most 14 days, starting with curDate's own day; if no day
            // qualifies, day ends 14 days earlier and that day is used anyway.
            for (int i = 0; i < 14 && day > DateTime.MinValue.Date && day < DateTime.MaxValue.Date; i++) {
                // For example, with a Monday-to-Friday mask and no holidays, a Sunday curDate
                // rejects Sunday and then Saturday and settles on Friday.
                bool tradingDow = tradingDOWs == 0 || day.IsTradingDOW((DayOfWeekMap)tradingDOWs);
                if (tradingDow && !HolidayCollection.Instance.isHoliday(holidayID, day))
                    break;
                day = day.AddDays(-1);
            }
            // If the walk reached the first or last representable day, the called factory returns
            // Gap.
            return TimeFieldFactory(tod, tz, isTZAdjust, day);
        }

        public bool IsDateField {
            get { return isDateField; }
        }
        public bool IsTZAdjustField {
            get { return isTZAdjustField; }
        }
        public override bool IsGap {
            get {
                // The gap test rests only on the instant, so any field holding DateTime.MinValue
                // counts as a gap whatever its tod.
                return (time == DateTime.MinValue);
            }
        }
        public DateTime TimeValue {
            get { return time; }
        }
        public int TOD {
            get { return tod; }
        }

        public override int CompareTo(object o) {
            TimeField t = o as TimeField;
            if (t == null) {
                // Any argument that is not a TimeField, including null, falls back to the base
                // comparison.
                return base.CompareTo(o);
            } else if (this.IsGap && !t.IsGap)  return -1;
            else if (!this.IsGap && t.IsGap) return 1;
            else if (this.time < t.time) {
                return -1;
            } else if (this.time > t.time) return 1;
            else return 0;
        }
        public override object ToPrimitiveObject() {
            if (IsGap) return "";
            if (isDateField) {
                // Uses the current culture's short date form, unlike ToString, which fixes en-US.
                return time.ToShortDateString();
            } else {
                // A field made by the public constructor keeps tod at Int32.MinValue, so a
                // non-date field made that way prints with a leading minus.
                if (TOD < 0) {
                    return "-" + time.ToString(AspenDate.TimePattern());
                } else return time.ToString(AspenDate.TimePattern());
            }
        }

        /// <summary>
        /// Built through the tod constructor with time set to MinValue, so IsGap is true; one
        /// instance is shared by every factory call that returns a gap.
        /// </summary>
        public static TimeField Gap = new TimeField(1440, false, DateTime.MinValue);
        public override bool Equals(object obj) {
            TimeField tf = obj as TimeField;
            if (tf == null) {
                return false;
            }
            // Only the instant is compared, so a date field and a time field holding the same
            // DateTime are equal, and hashing on time alone stays consistent with this.
            return this.time == tf.time;
        }
        public override int GetHashCode() {
            return time.GetHashCode();
        }
        public override string ToString() {
            if (IsGap) {
                return "Gap";
            } else {
                CultureInfo useCultureInfo = new CultureInfo("en-US");
                if (isDateField) {
                    // "t" marks date fields and "f" marks other fields, and the pattern is
                    // day/month/year with a 24-hour clock.
                    return "t" + time.ToString("dd/MM/yyyy HH:mm:ss", useCultureInfo);
                } else {
                    return "f" + time.ToString("dd/MM/yyyy HH:mm:ss", useCultureInfo);
                }
            }

        }
    }
}
