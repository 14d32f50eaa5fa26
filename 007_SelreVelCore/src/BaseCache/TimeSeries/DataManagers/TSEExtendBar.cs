/*
 * Holds one symbol's bar totals for a given time and width, with volume and value each split into
 * overall, ATO, buy and sell amounts.
 */
using System;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
    public class TSEExtendBar
    {
        public string Symbol;
        public DateTime BarDateTime { get; set; }
        public int BarWidthType { get; set; }
        public int BarWidthVal { get; set; }
        public double Volume { get; set; }
        public double ATOVolume { get; set; }
        public double BuyVolume { get; set; }
        public double SellVolume { get; set; }
        public double Value { get; set; }
        public double ATOValue { get; set; }
        public double BuyValue { get; set; }
        public double SellValue { get; set; }

        public DateTime LastTimeUpdate { get; set; }

        public TSEExtendBar()
        {
            // The value fields start as NaN so that an unset value can be told apart from a real
            // zero; the volume fields are left at 0.
            Value = double.NaN;
            ATOValue = double.NaN;
            BuyValue = double.NaN;
            SellValue = double.NaN;
        }
    }
}
