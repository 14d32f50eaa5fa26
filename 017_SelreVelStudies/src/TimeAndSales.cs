/*
 * Turns the cache's time-and-sales rows into five parallel numeric lines: timestamp, trade price,
 * size, bate code and bate extension. The index constants address Lines in constructor order, so
 * the accessor properties depend on that order. Calculate rebuilds all five arrays together, so
 * entry i of each describes the same row.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.BarCaches;
using SelreVel.Utilities;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    [Primitive(true), TypeConverter(typeof(LocalizableTypeConverter))]
    public class TimeAndSales : Study
    {
        /// <summary>
        /// Indexes into Lines, which must match the order of the constructor's AddRange.
        /// </summary>
        private static int DATE = 0, TRADE = 1, VOL = 2, BATE = 3, EXBATE = 4;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeAndSales"/> class.
        /// </summary>
        public TimeAndSales()
        {
            Parameters = new TimeAndSalesParameters();
            Lines.AddRange(new[]
                {
                    // NotDrawn as these are setup via the grid rather then as a chart (since we need more then just value per numbers).
                    new StudyLine(Resources.Date, 1, ThemeColor.DarkGrayColor, PlotType.NotDrawn),
                    new StudyLine(Resources.Trade, 1, ThemeColor.DarkGrayColor, PlotType.NotDrawn),
                    new StudyLine(Resources.Vol, 1, ThemeColor.DarkGrayColor, PlotType.NotDrawn),
                    new StudyLine(Resources.Bate, 1, ThemeColor.DarkGrayColor, PlotType.NotDrawn),
                    new StudyLine(Resources.ExBate, 1, ThemeColor.DarkGrayColor, PlotType.NotDrawn)
                });
        }

        [Browsable(false), IgnoreDataMember]
        public StudyLine Date
        {
            get
            {
                return Lines[DATE];
            }
        }

        [Browsable(false), IgnoreDataMember]
        public StudyLine Trade
        {
            get
            {
                return Lines[TRADE];
            }
        }

        [Browsable(false), IgnoreDataMember]
        public StudyLine Vol
        {
            get
            {
                return Lines[VOL];
            }
        }

        [Browsable(false), IgnoreDataMember]
        public StudyLine Bate
        {
            get
            {
                return Lines[BATE];
            }
        }

        [Browsable(false), IgnoreDataMember]
        public StudyLine ExBate
        {
            get
            {
                return Lines[EXBATE];
            }
        }

        public override void Calculate(StudyCache cache)
        {
            // With no rows the method returns early, and the lines keep whatever arrays they held
            // before.
            var rows = cache.TnsSeries; 
            if (rows == null)
            {
                return;
            }

            IList<double> d1, d2, d3, d4, d5;
            d1 = new List<double>();
            d2 = new List<double>();
            d3 = new List<double>();
            d4 = new List<double>();
            d5 = new List<double>();

            int cnt = rows.Count;
            for (int i = 0; i < cnt; i++)
            {
                // The time is stored as a double through ToTimestamp so that it fits a numeric
                // line.
                d1.Add(rows[i].Time.ToTimestamp());
                // The price is rounded to its scale's digit count, e.g. 12.3456 with 2 digits
                // becomes 12.35.
                d2.Add(Math.Round(rows[i].Price.DoubleValue, rows[i].Price.Scale.NumDigits));
                d3.Add(rows[i].Size);
                // Enum values are cast to int and then to double so that they fit a numeric line;
                // readers must cast them back.
                d4.Add((double)(int)rows[i].Bate.MyBateCode);
                d5.Add((double)(int)rows[i].Bate.MyBateExtension);
            }
            // All five arrays are assigned together after the loop, so they always share one
            // length.
            Date.DataArray = d1;
            Trade.DataArray = d2;
            Vol.DataArray = d3;
            Bate.DataArray = d4;
            ExBate.DataArray = d5;
        }
    }
}
