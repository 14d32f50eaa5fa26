/*
 * A price-and-time pair used for segment end points, saved by data contract and duplicated through
 * Copy.
 */
using System;
using System.Runtime.Serialization;
using SelreVel.ApplicationModel;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public class TrendPoint : Model
    {
        double price;
        DateTime time;

        public TrendPoint() { }
        public TrendPoint(DateTime time, double price)
        {
            this.time = time;
            this.price = price;
        }

        [DataMember]
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        [DataMember]
        public double Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Price and time are value types, so the clone holds its own values; a null point throws.
        /// </summary>
        public static TrendPoint Copy(TrendPoint point)
        {
            return (TrendPoint)point.MemberwiseClone();
        }

        public override string ToString()
        {
            // Price prints with four significant digits; for example, 1234.567 prints as 1235.
            return "TrendPoint: " + price.ToString("g4") + " " + time.ToString("M/d/yy H:mm");
        }
    }
}
