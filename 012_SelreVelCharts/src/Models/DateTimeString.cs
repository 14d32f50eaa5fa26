/*
 * Pairs a DateTime with a format string, and ToString renders the date in that format, for example
 * in list or combo box display.
 */
using System;

namespace SelreVel.Charts.Models
{
    public class DateTimeString
    {
        DateTime dt;
        string format;

        public DateTimeString(DateTime dateTime, String format)
        {
            dt = dateTime;
            this.format = format;
        }

        public DateTime DateTime
        {
            get { return dt; }
        }

        override public String ToString()
        {
            // A null or empty format falls back to the general DateTime format of the current
            // culture.
            return dt.ToString(format);
        }
    }
}
