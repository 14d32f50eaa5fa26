/*
 * Turns ordinary candles into Heikin-Ashi candles and can also show the real close.
 * CalculateHeikinAshiStudy walks the open, high, low and close series together. Each close is the
 * average of the bar's four prices, each open is the midpoint of the previous smoothed open and
 * close, and the high and low are widened to include both. Calculate clears the High, Low, Open
 * and Close line arrays and assigns the new lists. When ShowActualPrice is set, it also puts the
 * cache's close series on the extra line added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    public class HeikinAshiStudy : CandleStudy
    {
        private static int LAST_PRICE = 4;
        
        public HeikinAshiStudy()
        {
            Parameters = new HeikinAshiStudyParameters();
            Lines.Add(new StudyLine(Resources.PriceHighLight, 1.0, ThemeColor.CurvePlot3, PlotType.NotDrawn));
            ShadowColor = ThemeColor.GridText;
            UpColor = ThemeColor.CandleUp;
            DownColor = ThemeColor.CandleDown;
        }

        public StudyLine ActualPrice
        {
            get 
            {
                if (Lines.Count >= LAST_PRICE)
                    return Lines[LAST_PRICE];
                return null;
            }
        }

        public override void Calculate(StudyCache cache)
        {
            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;
            IList<double> opens = cache.OpenSeries;
            IList<double> closes = cache.CloseSeries;
            
            // If any series is missing, the method returns without touching the lines, so the
            // previously computed candles stay.
            if (highs == null || lows == null || opens == null || closes == null)
            {
                return;
            }

            IList<double> highArray;
            IList<double> lowArray;
            IList<double> openArray;
            IList<double> closeArray;

            CalculateHeikinAshiStudy(cache, out highArray, out lowArray, out openArray, out closeArray);

            // Clearing required data before assigning values, fixes form total cache destroying.
            if (High.DataArray != null && High.DataArray.Count > 0)
                High.DataArray.Clear();

            if (Low.DataArray != null && Low.DataArray.Count > 0)
                Low.DataArray.Clear();
            
            if (Open.DataArray != null && Open.DataArray.Count > 0)
                Open.DataArray.Clear();
            
            if (Close.DataArray != null && Close.DataArray.Count > 0)
                Close.DataArray.Clear();

            // These lists are new objects from CalculateHeikinAshiStudy, so clearing the old
            // arrays above does not empty them.
            High.DataArray = highArray;
            Low.DataArray = lowArray;
            Open.DataArray = openArray;
            Close.DataArray = closeArray;

            // When ShowActualPrice is false, the extra line is not reassigned and keeps whatever
            // array it had.
            if(((HeikinAshiStudyParameters)Parameters).ShowActualPrice)
                ActualPrice.DataArray = cache.CloseSeries;
        }

        /// <summary>
        /// Unlike Calculate, this method does not check the four series for null, so the cache must
        /// supply all of them.
        /// </summary>
        public static void CalculateHeikinAshiStudy (StudyCache cache, out IList<double> highArray, out IList<double> lowArray,  out IList<double> openArray, out IList<double> closeArray)
        {
            
            IList<double> highs = cache.HighSeries;
            IList<double> lows = cache.LowSeries;
            IList<double> opens = cache.OpenSeries;
            IList<double> closes = cache.CloseSeries;
            
            // Only bars present in all four series are processed.
            int count = Math.Min(highs.Count, lows.Count);
            count = Math.Min(count, opens.Count);
            count = Math.Min(count, closes.Count);
            
            highArray = new List<double>(count);
            lowArray = new List<double>(count);
            openArray = new List<double>(count);
            closeArray = new List<double>(count);

            double high, low, open, close;
            double hPrice;
            double lPrice;
            double oPrice = double.NaN;
            double cPrice = double.NaN;
  
            for (int i = 0; i < count; i++)
            {
                high = highs[i];
                low = lows[i];
                open = opens[i];
                close = closes[i];

                // Any NaN price makes the whole candle NaN. oPrice and cPrice then take those
                // NaNs, so the next valid bar starts again from its own raw open.
                if (double.IsNaN(high) || double.IsNaN(low) || double.IsNaN(open) || double.IsNaN(close))
                {
                    hPrice = double.NaN;
                    lPrice = double.NaN;
                    close = double.NaN;
                    open = double.NaN;
                }
                else
                {
                    // For example, open 10, high 14, low 8 and close 12 give a smoothed close of
                    // 11.
                    close = (open + high + low + close) / 4;
                    
                    // The first valid bar, or the first after a gap, keeps its raw open.
                    if ((double.IsNaN(oPrice) || double.IsNaN(cPrice)))
                    {
                        open = open;
                    }
                    else
                    {
                        // A previous smoothed open of 10 and close of 11 give an open of 10.5.
                        open = (oPrice + cPrice)/2; 
                    }

                    // High and low are stretched to cover the smoothed open and close, so the body
                    // stays inside the wicks. With open 10.5, close 11, high 14 and low 8 they
                    // remain 14 and 8.
                    hPrice = MathEx.Max(new[] { high, open, close });
                    lPrice = MathEx.Min(new[] { low, open, close });
                }
                // The smoothed values, not the raw ones, become the reference for the next bar's
                // open.
                cPrice = close;
                oPrice = open;

                highArray.Add(hPrice);
                lowArray.Add(lPrice);
                openArray.Add(open);
                closeArray.Add(close);
                
            }

        }
    }

    /// <summary>
    /// Holds only the ShowActualPrice switch, which is on by default. The label is empty because
    /// there are no numeric settings.
    /// </summary>
    public  class HeikinAshiStudyParameters : StudyParameters
    {
        #region Members

        private bool showActualPrice = true;

        #endregion
        
        [DataMember]
        public bool ShowActualPrice
        {
            get { return showActualPrice; }
            set { showActualPrice = value; }
        }
        
        public override string GetParamValueLabel()
        {
            return "";
        }

    }
}
