/*
 * Models one completed trade for binding: entry and exit time and price. Profit, percentage profit
 * and a Profit/Loss status are all derived from the two prices when read rather than stored.
 * Setting either price raises notifications for its formatted string, the profit strings, Status
 * and colour names. Setting a date announces its formatted string. Date text comes from the static
 * GetBarDateTimeString using the BarWidth field, which ExpertAnalysis assigns before the dates so
 * the text follows the bar width in use.
 */
using System;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.TimeServices;

namespace SelreVel.Studies
{
    /// <summary>
    /// ExpertAnalysis Transaction Data Model
    /// </summary>
	public class AnalysisTransaction : SelreVel.ComponentModel.ThreadableBindableObject
	{
        /// <summary>
        /// Trade Number 交易编码;
        /// </summary>
        private int _trade;
        /// <summary>
        /// Entry Date
        /// </summary>
        private DateTime _entryDate;

        /// <summary>
        /// Entry Price
        /// </summary>
        private double _entryPrice;

        /// <summary>
        /// ExitDate
        /// </summary>
        private DateTime _exitDate;

        /// <summary>
        /// ExitPrice
        /// </summary>
        private double _exitPrice;

        

        /// <summary>
        /// Trade Number 交易编码;
        /// </summary>
        public int Trade
        {
            get
            {
                return _trade;
            }

            set
            {
                // The integer comparison skips notification when the number is unchanged;
                // ExpertAnalysis numbers trades 1, 2, 3 in the order they open.
                if (value != _trade)
                {
                    _trade = value;
                    OnPropertyChanged("Trade");
                }
            }
        }

        /// <summary>
        /// Entry Date
        /// </summary>
        public DateTime EntryDate
        {
            get
            {
                return _entryDate;
            }

            set
            {
                if (value != _entryDate)
                {
                    _entryDate = value;
                    OnPropertyChanged("EntryDate");
                    // EntryDateString is computed from EntryDate and BarWidth on each read, so it
                    // has to be re-announced here; a later change to the BarWidth field raises
                    // nothing.
                    OnPropertyChanged("EntryDateString");
                }
            }
        }

        public string EntryDateString
        {
            get
            {
                return GetBarDateTimeString(EntryDate,BarWidth);
            }
        }

        /// <summary>
        /// Entry Price
        /// </summary>
        public double EntryPrice
        {
            get
            {
                return _entryPrice;
            }

            set
            {
                // Any non-NaN price notifies, even one equal to the current value. Both prices
                // feed ProfitLoss, PctProfitLoss and Status, so each price setter re-announces all
                // the strings built from them.
                if (!Double.IsNaN(value))
                {
                    _entryPrice = value;
                    OnPropertyChanged("EntryPriceString");
                    OnPropertyChanged("ProfitLossString");
                    OnPropertyChanged("PctProfitLossString");
                    OnPropertyChanged("ProfitLossColor");
                    OnPropertyChanged("Status");
                    OnPropertyChanged("Color");


                }
            }
        }


        public string EntryPriceString
        {
            get
            {
                // Uses TransactionInfoDecimalFormat, so a price of 1234.5 shows as 1,234.50 under
                // the default pattern.
                return EntryPrice.ToString(TransactionInfoDecimalFormat );
            }

        }

        /// <summary>
        /// ExitDate
        /// </summary>
        public DateTime ExitDate
        {
            get
            {
                return _exitDate;
            }

            set
            {
                if (value != _exitDate)
                {
                    _exitDate = value;
                    OnPropertyChanged("ExitDate");
                    OnPropertyChanged("ExitDateString");
                }
            }
        }

        public string ExitDateString
        {
            get
            {
                return GetBarDateTimeString (ExitDate,BarWidth);
            }
        }

        /// <summary>
        /// ExitPrice
        /// </summary>
        public double ExitPrice
        {
            get
            {
                return _exitPrice;
            }

            set
            {
                if (!Double.IsNaN(value))
                {
                    _exitPrice = value;
                    OnPropertyChanged("ExitPriceString");
                    OnPropertyChanged("ProfitLossString");
                    OnPropertyChanged("PctProfitLossString");
                    OnPropertyChanged("ProfitLossColor");
                    OnPropertyChanged("Status");
                    OnPropertyChanged("Color");
                }
            }
        }


        public string ExitPriceString
        {
            get
            {
                return ExitPrice.ToString(TransactionInfoDecimalFormat);
            }
        }

        /// <summary>
        /// Read each time a date string is requested; a null value makes GetBarDateTimeString use
        /// the general pattern.
        /// </summary>
        public BarWidthVal BarWidth;

        public static string GetBarDateTimeString(DateTime dt,BarWidthVal bw)
        {
            string result = null;
            // Without a bar width the raw value is shown in the general short date and time
            // pattern, with no time-zone conversion.
            if (bw == null)
                return dt.ToString("g");

            // The isDaily flag alone decides whether the value is shifted from UTC to display
            // time; daily bars are formatted as stored. The pattern chosen below depends on
            // WidthType instead.
            if (!bw.isDaily)
                dt = AspenTimeZoneInfo.ConvertFromUTCToDisplay(dt);
            // MINUTE gives the short date only. DAILY gives M/yy, a month without a leading zero,
            // a slash and a two-digit year. YEARLY gives the two-digit year alone. Tick-based,
            // volume-based, time-and-sales and unknown widths all fall back to the general
            // pattern.
            switch (bw.WidthType)
            {
                case BarWidthVal.BarWidthType.TIME_AND_SALES:
                    result = dt.ToString("g");
                    break;
                case BarWidthVal.BarWidthType.MINUTE:
                    result = dt.ToString("d");
                    break;
                case BarWidthVal.BarWidthType.DAILY:
                    result = dt.ToString("M/yy");
                    break;
                case BarWidthVal.BarWidthType.YEARLY:
                    result = dt.ToString("yy");
                    break;
                case BarWidthVal.BarWidthType.EQUITICK:
                case BarWidthVal.BarWidthType.EQUIVOL:
                    result = dt.ToString("g");
                    break;
                default:
                    result = dt.ToString("g");
                    break;
            }
            return result;
            
        }

        /// <summary>
        /// Profit And Loss
        /// </summary>
        public string ProfitLossString
        {
            get
            {
                return ProfitLoss.ToString(TransactionInfoDecimalFormat);
            }
        }

        /// <summary>
        /// Profit And Loss
        /// </summary>
        public double ProfitLoss
        {
            get
            {
                // Result per unit, exit minus entry, so an entry of 50 and an exit of 47.5 give
                // -2.5. Its sign drives Status and the win/loss split in ExpertAnalysis.
                return ExitPrice - EntryPrice;
            }
        }

        public string PctProfitLossString
        {
            get
            {
                return PctProfitLoss.ToString(TransactionInfoDecimalFormat);
            }
        }

        /// <summary>
        /// PctProfitLoss
        /// </summary>
        public double PctProfitLoss
        {
            get
            {
                // Return relative to the entry price, in percent: entry 50 and exit 55 give (5 /
                // 50) * 100 = 10. A zero entry price makes the floating-point division give
                // infinity or NaN.
                return ((ExitPrice - EntryPrice) / EntryPrice) * 100.00;
            }
        }

        public string Status
        {
            get
            {
                // Equal prices, including the initial 0 and 0 before any price is set, fall
                // through both tests and give an empty status.
                if (ExitPrice - EntryPrice > 0)
                    return "Profit";
    
                else if(ExitPrice - EntryPrice <0)
                    return "Loss"; 

                return "";
            }

            
        }

        /// <summary>
        /// Pattern shared by the price, profit and percentage strings; like BarWidth, it is a plain
        /// field whose change raises no notification.
        /// </summary>
        public string TransactionInfoDecimalFormat = "#,###,##0.00";


         

    }
}
