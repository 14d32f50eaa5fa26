/*
 * Holds one trading day's bar for a symbol: open, high, low, close and settle, volumes and values
 * split into buy, sell and ATO parts, and an OptInt count. Unset prices and values are marked with
 * double.NaN and unset counts with ulong.MaxValue. The constructor sets every numeric field to
 * these markers, NewDay resets the day's numbers to them for a new date, and ToString uses them to
 * leave out the Settle and OptInt parts. Clone gives an independent copy.
 */
using System;
using SelreVel.Core;

namespace SelreVel.Charts.DataModels
{
    public class MTABBarData : IDisposable
    {
        #region MTABBarData Constructor

        /// <summary>
        /// Symbol starts as an empty string rather than null, InstrumentType as 0, Stale as false
        /// and TradingDate as DateTime.MinValue. Every double starts as NaN and every ulong as
        /// ulong.MaxValue, meaning no value yet.
        /// </summary>
        public MTABBarData()
        {
            this.Symbol = "";
            this.InstrumentType = 0;
            this.Stale = false;
            this.TradingDate = DateTime.MinValue;
            this.Open = double.NaN;
            this.High = double.NaN;
            this.Low = double.NaN;
            this.Close = double.NaN;
            this.Settle = double.NaN;
            // ulong has no NaN, so MaxValue is the not-set marker. Code reading these counts must
            // check for it before doing arithmetic. For example, adding 1 to an unset Volume wraps
            // to 0 in an unchecked context, or throws OverflowException in a checked one.
            this.Volume = ulong.MaxValue;
            this.BuyVolume = ulong.MaxValue;
            this.SellVolume = ulong.MaxValue;
            this.Value = double.NaN;
            this.BuyValue = double.NaN;
            this.SellValue = double.NaN;
            this.ATOVolume = ulong.MaxValue;
            this.ATOValue = double.NaN;
            this.OptInt = ulong.MaxValue;
        }

        #endregion

        #region NewDay - reset the object to start a new day's data

        /// <summary>
        /// Resets the 14 price, volume, value and OptInt fields to their not-set markers and sets
        /// the new date. Symbol, InstrumentType and Stale keep their values, so the same object
        /// carries on for the same symbol.
        /// </summary>
        public void NewDay(DateTime newTradingDate)
        {
            this.TradingDate = newTradingDate;
            this.Open = double.NaN;
            this.High = double.NaN;
            this.Low = double.NaN;
            this.Close = double.NaN;
            this.Settle = double.NaN;
            this.Volume = ulong.MaxValue;
            this.BuyVolume = ulong.MaxValue;
            this.SellVolume = ulong.MaxValue;
            this.Value = double.NaN;
            this.BuyValue = double.NaN;
            this.SellValue = double.NaN;
            this.ATOVolume = ulong.MaxValue;
            this.ATOValue = double.NaN;
            this.OptInt = ulong.MaxValue;
        }

        #endregion

        #region Clone - deep copy the object

        /// <summary>
        /// Each of the 18 properties is a value type or a string, so copying them one by one leaves
        /// the clone sharing no mutable state with this object.
        /// </summary>
        public MTABBarData Clone()
        {
            MTABBarData clone = new MTABBarData();

            clone.Symbol = this.Symbol;
            clone.InstrumentType = this.InstrumentType;
            clone.Stale = this.Stale;
            clone.TradingDate = this.TradingDate;
            clone.Open = this.Open;
            clone.High = this.High;
            clone.Low = this.Low;
            clone.Close = this.Close;
            clone.Settle = this.Settle;
            clone.Volume = this.Volume;
            clone.BuyVolume = this.BuyVolume;
            clone.SellVolume = this.SellVolume;
            clone.Value = this.Value;
            clone.BuyValue = this.BuyValue;
            clone.SellValue = this.SellValue;
            clone.ATOVolume = this.ATOVolume;
            clone.ATOValue = this.ATOValue;
            clone.OptInt = this.OptInt;

            return clone;
        }

        #endregion

        #region System.Object method overrides

        public override string ToString()
        {
            // Settle is left out when it is NaN, and OptInt when it is ulong.MaxValue. Other
            // fields are printed even when unset, so an unset Volume prints as
            // 18446744073709551615. For example, a freshly constructed object prints no Settle or
            // OptInt part.
            return "MTABBarData [" + TradingDate.ToString() + "] Symbol = " + Symbol +
                ", Open = " + Open.ToString() + ", High = " + High.ToString() + ", Low = " + Low.ToString() +
                ", Close = " + Close.ToString() +
                ((double.IsNaN(this.Settle)) ? "" : ", Settle = " + Settle.ToString()) +
                ", Volume = " + Volume.ToString() + ", BuyVolume = " + BuyVolume.ToString() + ", SellVolume = " + SellVolume.ToString() +
                ", Value = " + Value.ToString() + ", BuyValue = " + BuyValue.ToString() + ", SellValue = " + SellValue.ToString() +
                ", ATOVolume = " + ATOVolume.ToString() + ", ATOValue = " + ATOValue.ToString() +
                ((this.OptInt == ulong.MaxValue) ? "" : ", OptInt = " + OptInt.ToString());
        }

        #endregion

        #region Bar data properties

        public Boolean Stale
        {
            get;
            set;
        }

        public int InstrumentType
        {
            get;
            set;
        }

        public string Symbol
        {
            get;
            set;
        }

        public DateTime TradingDate
        {
            get;
            set;
        }

        public double Open
        {
            get;
            set;
        }

        public double High
        {
            get;
            set;
        }

        public double Low
        {
            get;
            set;
        }

        public double Close
        {
            get;
            set;
        }

        public double Settle
        {
            get;
            set;
        }

        public ulong Volume
        {
            get;
            set;
        }

        public ulong BuyVolume
        {
            get;
            set;
        }

        public ulong SellVolume
        {
            get;
            set;
        }

        public double Value
        {
            get;
            set;
        }

        public double BuyValue
        {
            get;
            set;
        }

        public double SellValue
        {
            get;
            set;
        }

        public ulong ATOVolume
        {
            get;
            set;
        }

        public double ATOValue
        {
            get;
            set;
        }

        public ulong OptInt
        {
            get;
            set;
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Does nothing, since the object holds no disposable resources.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}
