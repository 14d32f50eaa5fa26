using System;

using SelreVel.Core.API.TSC;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Instruments;
using static SelreVel.Core.API.Util.AspenBate;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Logging;
using System.Reflection;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers {
    /// <summary>
    /// Utilities class to aid with data loading and data updates.
    /// </summary>
    sealed class DataManagerUtil {
        /// <summary>
        /// This class is not instatiatable it is utilities
        /// </summary>
        private DataManagerUtil() {       
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This Function merges a TSC value into a bar
        /// </summary>
        /// <param name="newBar">The bar to merge into</param>
        /// <param name="price">The price to merge into the bar in ticks</param>
        /// <param name="descriptor">The TSC item to merge</param>
        /// <param name="barModified">References paramter for wheher the bar was modified</param>
        /// <returns>The final value of this price</returns>
        internal static int MergePlainBar(PlainBar newBar, int price,
                TSCDescriptor descriptor, out bool barModified) {
            barModified = false;
            // int.MinValue is returned only for descriptors that match no branch below, after a
            // warning is logged.
            int finalWritePrice = int.MinValue;
            
            // A NaN sentinel price means the caller has no open yet, so the bar's open is returned
            // and barModified marks that the result came from the bar rather than from the caller.
            if(descriptor.Id == TSCId.OPEN) {
                if(InstEnums.IsNotANumber(price)) {
                    barModified = true;
                    finalWritePrice = newBar.Open;
                }
                else {
                    finalWritePrice = price;
                }
            }
            else if(descriptor.Id == TSCId.HIGH) {
                // The bar's high wins whenever it is above the incoming price. For example, price
                // 101 against a bar high of 105 returns 105 with barModified set.
                if(price < newBar.High) {
                    barModified = true;
                    finalWritePrice = newBar.High;
                }
                else {
                    finalWritePrice = price;
                }
            }
            else if(descriptor.Id == TSCId.LOW) {
                // The bar's low is kept when the incoming price is NaN, or when both are real and
                // the bar's low is lower. A NaN bar low never replaces a real incoming price.
                if(InstEnums.IsNotANumber(price) || (price > newBar.Low && !InstEnums.IsNotANumber(newBar.Low))) {
                    barModified = true;
                    finalWritePrice = newBar.Low;
                }
                else {
                    finalWritePrice = price;
                }
            }
            else if (descriptor.Id == TSCId.CLOSE || descriptor.Id == TSCId.LAST) {
                // Close and last take the bar's close whenever that close is a real number and
                // differs from the incoming price. Only a NaN bar close lets the incoming price
                // through unchanged.
                if(price != newBar.Close && !InstEnums.IsNotANumber(newBar.Close)) {
                    barModified = true;
                    finalWritePrice = newBar.Close;
                }
                else {
                    finalWritePrice = price;
                }
            }
            else if (descriptor.Id == TSCId.DOM_HEAT_SPREAD_BID_ONLY) {
                /* This is the Dom Heat bar.  Do not affect opne high low close and volume */
                finalWritePrice = 0;
            }
            else {
                log.Warn(descriptor + " not supported");
            }
            return finalWritePrice;
        }


        /// <summary>
        /// This Function merges a TSC value into a bar
        /// </summary>
        /// <param name="newBar">The bar to merge into</param>
        /// <param name="price">The price to merge into the bar in ticks</param>
        /// <param name="descriptor">The TSC item to merge</param>
        /// <param name="barModified">References paramter for wheher the bar was modified</param>
        /// <param name="instType">The instrument type that was passed in</param>
        /// <returns>The final value of this price</returns>
        internal static double MergePlainBarVolumeValueOI(PlainBar newBar, double price,
                TSCDescriptor descriptor, out bool barModified, InstrumentType instType) {
            // Zero doubles as "nothing to write": if the merged volume or open interest ends at 0,
            // the method returns NaN instead.
            long price_volumeoi = 0;
            barModified = false;
            if(descriptor.Id == TSCId.VOLUME) {
                // Volume always reports a modification, even when the bar's volume is NaN and
                // nothing is added.
                barModified = true;
                if(!double.IsNaN(price)) {
                    price_volumeoi = (long) price;
                }
                // Volume is summed. For example, an incoming 100 with a bar TicksOrVol of 250
                // returns 350, and a NaN incoming value with that bar returns 250.
                if(!InstEnums.IsNotANumber(newBar.TicksOrVol)) {
                    price_volumeoi += newBar.TicksOrVol;
                }
            }
            else if(descriptor.Id == TSCId.OPEN_INTEREST) {
                long barOpenInterest = newBar.OpenInterest;
                // A NaN-sentinel open interest is treated as 0, so it neither flags a modification
                // nor adds to the sum.
                if(InstEnums.IsNotANumber(barOpenInterest)) {
                    /* Shim this is provided as a double but it is not
                     * anywhere near the sentential values that are 
                   * being used.  IF this is now another NAN like, we need to replace it with a 0 */
                   barOpenInterest = 0;
                }
                if(barOpenInterest > 0) {
                    barModified = true;
                }
                if(!double.IsNaN(price)) {
                    price_volumeoi = (long) price;
                }

                // Derivatives replace the value with the bar's open interest when that is
                // positive. For example, incoming 40 with bar 70 returns 70, while a bar of 0
                // leaves the incoming 40.
                if((instType.Type & InstrumentType.DERIVATIVE) != 0) { /* If this is a derivative instrument overwrite the open interest */
                    if(barModified == true) {
                        price_volumeoi = barOpenInterest;
                    }
                }
                else {
                    /* The assumption here is that if this is not a derivative then an oi of - is always used */
                    /* for sides and + is used for aggressors */
                    if(instType.Type == InstrumentType.BATCH && barOpenInterest < 0) {
                        price_volumeoi = barOpenInterest; /* Overwrite if less then 0 for sides */
                    } 
                    else {
                        price_volumeoi += barOpenInterest; /* Sum if greater then 0 for aggressors */
                    }
                }
            }
            else if(descriptor.Id == TSCId.BUY_VOLUME
                || descriptor.Id == TSCId.SELL_VOLUME
                || descriptor.Id == TSCId.ATO_VOLUME
                || descriptor.Id == TSCId.TOTAL_VALUE
                || descriptor.Id == TSCId.BUY_VALUE
                || descriptor.Id == TSCId.SELL_VALUE
                || descriptor.Id == TSCId.ATO_VALUE) {
                //extended values are merged separately
            }
            else {
                log.Warn(descriptor + " not supported");
            }

            // Because a merged 0 becomes NaN here, a genuine zero volume or open interest cannot
            // be returned from this method.
            if(price_volumeoi != 0) {
                return price_volumeoi;
            }
            else {
                return double.NaN;
            }
        }

        /// <summary>
        /// This Function merges a Extended TSC value into the bar
        /// </summary>
        /// <param name="newBar">The bar to merge into</param>
        /// <param name="price">The price to merge into the bar in ticks</param>
        /// <param name="descriptor">The TSC item to merge</param>
        /// <param name="barModified">References paramter for wheher the bar was modified</param>
        /// <param name="instType">The instrument type that was passed in</param>
        /// <returns>The final value of this price</returns>
        internal static double MergeExtendedPlainBarVolumeValue(PlainBar newBar, double price,
                TSCDescriptor descriptor, out bool barModified, InstrumentType instType) {
            // NaN is returned when nothing needs writing: the bar and the incoming value are
            // equal, both are NaN, or the descriptor is unsupported.
            double writeVal = double.NaN;
            barModified = false;
            if(descriptor.Id == TSCId.BUY_VOLUME) {
                if(newBar.ActualBuyVolume != price) {
                    // NaN compares unequal to itself, so without this check two NaN values would
                    // count as a change.
                    if(!(double.IsNaN(newBar.ActualBuyVolume) && double.IsNaN(price))) {
                        barModified = true;
                        // When the values differ, the bar's stored value is returned and is not
                        // added to the incoming one.
                        writeVal = newBar.ActualBuyVolume;
                    }
                }
            }
            else if(descriptor.Id == TSCId.SELL_VOLUME) {
                if(newBar.ActualSellVolume != price) {
                    if(!(double.IsNaN(newBar.ActualSellVolume) && double.IsNaN(price))) {
                        barModified = true;
                        writeVal = newBar.ActualSellVolume;
                    }
                }
            }
            else if(descriptor.Id == TSCId.ATO_VOLUME) {
                if(newBar.ActualAtoVolume != price) {
                    if(!(double.IsNaN(newBar.ActualAtoVolume) && double.IsNaN(price))) {
                        barModified = true;
                        writeVal = newBar.ActualAtoVolume;
                    }
                }
            }
            else if(descriptor.Id == TSCId.TOTAL_VALUE) {
                if(newBar.ActualTotValue != price) {
                    if(!(double.IsNaN(newBar.ActualTotValue) && double.IsNaN(price))) {
                        barModified = true;
                        writeVal = newBar.ActualTotValue;
                    }
                }
            }
            else if (descriptor.Id == TSCId.BUY_VALUE) {
                if (newBar.ActualBuyValue != price) {
                    if (!(double.IsNaN(newBar.ActualBuyValue) && double.IsNaN(price))) {
                        barModified = true;
                        writeVal = newBar.ActualBuyValue;
                    }
                }
            }
            else if (descriptor.Id == TSCId.SELL_VALUE) {
                if (newBar.ActualSellValue != price) {
                    if (!(double.IsNaN(newBar.ActualSellValue) && double.IsNaN(price))) {
                        barModified = true;
                        writeVal = newBar.ActualSellValue;
                    }
                }
            }
            else if (descriptor.Id == TSCId.ATO_VALUE) {
                if (newBar.ActualAtoValue != price) {
                    if (!(double.IsNaN(newBar.ActualAtoValue) && double.IsNaN(price))) {
                        barModified = true;
                        writeVal = newBar.ActualAtoValue;
                    }
                }
            }
            else {
                log.Warn(descriptor + " not supported");
            }
            return writeVal;
        }

        /// <summary>
        /// The accumulator for the volume bar
        /// </summary>
        internal class VolumeAccumulator {
            /// <summary>
            /// A mutable pair of bar index and running volume; the setters allow it to be reused as
            /// the target bar moves.
            /// </summary>
            private int barIndex;
            private long volume;

            /// <summary>
            /// The constructor
            /// </summary>
            /// <param name="barIndex">The bar index to write into</param>
            /// <param name="volume">The starting volume</param>
            internal VolumeAccumulator(int barIndex, long volume) {
                this.barIndex = barIndex;
                this.volume = volume;
            }

            /// <summary>
            /// The Bar index of the volume accumulator
            /// </summary>
            internal int BarIndex {
                get { return barIndex; }
                set { barIndex = value; }
            }

            /// <summary>
            /// The Volume
            /// </summary>
            internal long Volume {
                get { return volume; }
                set { volume = value; }
            }

        }

        /// <summary>
        /// The Accumulator for open Interest
        /// </summary>
        internal class OpenInterestAccumulator {
            /// <summary>
            /// A mutable pair of bar index and open interest, shaped the same as VolumeAccumulator.
            /// </summary>
            private int barIndex;
            private long openInt;

            /// <summary>
            /// The constructor
            /// </summary>
            /// <param name="_barIndex">The Barindex to write to</param>
            /// <param name="_openInt">The open interest</param>
            internal OpenInterestAccumulator(int _barIndex, long _openInt) {
                this.barIndex = _barIndex;
                this.openInt = _openInt;
            }

            /// <summary>
            /// The Barindex
            /// </summary>
            internal int BarIndex {
                get { return this.barIndex; }
                set { this.barIndex = value; }
            }

            /// <summary>
            /// The open interest
            /// </summary>
            internal long OpenInt {
                get { return this.openInt; }
                set { this.openInt = value; }
            }
        }

        /// <summary>
        /// Merges the information in a bar
        /// </summary>
        /// <param name="bar">The bar containing the information to merge</param>
        /// <param name="price">The value to merge into the bar</param>
        /// <param name="descriptor">The TSC descriptor for the value</param>
        /// <param name="barModified">masked booleans set with true if this is a modified bar</param>
        /// <returns>The value to be written in that place for the merge</returns>
        internal static double MergeTSCBar(TSCBar bar, double price, TSCDescriptor descriptor,
            out bool barModified) {

            barModified = false;
            // Any descriptor that sets nothing below, including the skipped side volumes and
            // values, returns NaN.
            double result = double.NaN;
            long price_volumeoi = 0;

            if(descriptor.Id == TSCId.OPEN) {
                if(double.IsNaN(price)) {
                    barModified = true;
                    result = bar.Open;
                }
                else {
                    result = price;
                }
            }
            else if(descriptor.Id == TSCId.HIGH) {
                // Unlike the integer merge, a NaN incoming high yields the bar's high here, and a
                // NaN bar high lets the incoming price through.
                if(double.IsNaN(price) || (!double.IsNaN(bar.High) && price < bar.High)) {
                    barModified = true;
                    result = bar.High;
                }
                else {
                    result = price;
                }
            }
            else if(descriptor.Id == TSCId.LOW) {
                if(double.IsNaN(price) || (!double.IsNaN(bar.Low) && (price > bar.Low))) {
                    barModified = true;
                    result = bar.Low;
                }
                else {
                    result = price;
                }
            }
            else if (descriptor.Id == TSCId.CLOSE || descriptor.Id == TSCId.LAST) {
                if ((!double.IsNaN(bar.Close)) && (price != bar.Close)) {
                    barModified = true;
                    result = bar.Close;
                }
                else {
                    result = price;
                }
            }
            else if(descriptor.Id == TSCId.DOM_HEAT_SPREAD_BID_ONLY) {
                result = 0.0;
            }
            else if(descriptor.Id == TSCId.VOLUME) {
                if(!double.IsNaN(price)) {
                    price_volumeoi = (long) price;
                }
                // Volume is added only when the bar's TicksOrVol is positive. Otherwise the
                // incoming value is returned as given, NaN included, and barModified stays false.
                if(bar.TicksOrVol > 0) {
                    price_volumeoi += bar.TicksOrVol;
                    result = price_volumeoi;
                    barModified = true;
                }
                else {
                    result = price;
                }
            }
            else if(descriptor.Id == TSCId.OPEN_INTEREST) {
                if(!double.IsNaN(price)) {
                    price_volumeoi = (long) price;
                }

                // Open interest is summed only when the bar's value is positive and differs from
                // the incoming one. Incoming 40 with bar 70 returns 110, but incoming 70 with bar
                // 70 returns the incoming 70.
                if(bar.OpenInterest > 0 && price_volumeoi != bar.OpenInterest) {
                    price_volumeoi += bar.OpenInterest;
                    result = price_volumeoi;
                    barModified = true;
                }
                else {
                    result = price;
                }
            }
            else if(descriptor.Id == TSCId.BUY_VOLUME
                || descriptor.Id == TSCId.SELL_VOLUME
                || descriptor.Id == TSCId.ATO_VOLUME

                /* Adding in support for skipping the sub total values */
                || descriptor.Id == TSCId.BUY_VALUE
                || descriptor.Id == TSCId.SELL_VALUE
                || descriptor.Id == TSCId.ATO_VALUE) 
                
            {
                //do nothing, these are updated in the TnS updates.
            }
            else {
                log.Warn(descriptor + " not supported");
            }
            return result;
        }

        /// <summary>
        /// Merges a TSC value into a bar
        /// </summary>
        /// <param name="newTick">The tick to merge in</param>
        /// <param name="volume">The volume to write</param>
        /// <param name="price">The price to write</param>
        /// <param name="descriptor">The TSC item being written</param>
        /// <param name="barModified">The flag for if the bar was modified</param>
        /// <param name="maxVolume">The Maximum volume possible</param>
        /// <returns>The final value for the TSC in the bar</returns>
        internal static int MergeTSTick(TimeAndSalesTick newTick, long volume, int price, 
                double doublePrice, TSCDescriptor descriptor,
                out bool barModified, int maxVolume) {
            // Here price is the value already held, and the tick supplies the new data. The roles
            // are reversed from MergePlainBar, so the tick's price wins when the flag is set.
            barModified = false;
            if(descriptor.Id == TSCId.OPEN) {
                if(InstEnums.IsNotANumber(price)) {
                    barModified = true;
                    return newTick.Price;
                }
                else {
                    return price;
                }
            }
            else if(descriptor.Id == TSCId.HIGH) {
                // The high moves up to the tick price whenever the held value is below it.
                if(price < newTick.Price) {
                    barModified = true;
                    return newTick.Price;
                }
                else {
                    return price;
                }
            }
            else if(descriptor.Id == TSCId.LOW) {
                if(InstEnums.IsNotANumber(price) || (price > newTick.Price && !InstEnums.IsNotANumber(newTick.Price))) {
                    barModified = true;
                    return newTick.Price;
                }
                else {
                    return price;
                }
            }
            else if (descriptor.Id == TSCId.CLOSE || descriptor.Id == TSCId.LAST) {
                // Close follows every real tick price that differs from the held value. A NaN tick
                // price leaves the held value.
                if (price != newTick.Price && !InstEnums.IsNotANumber(newTick.Price)) {
                    barModified = true;
                    return newTick.Price;
                }
                else {
                    return price;
                }
            }
            else if (descriptor.Id == TSCId.DOM_HEAT_SPREAD_BID_ONLY) {
                return 0;
            }
            else if (descriptor.Id == TSCId.VOLUME || descriptor.Id == TSCId.BUY_VOLUME 
				|| descriptor.Id == TSCId.SELL_VOLUME || descriptor.Id == TSCId.ATO_VOLUME) {
                barModified = true;
                if(InstEnums.IsNotANumber(price)) {
                    price = 0;
                }

                // A NaN or int-overflowing volume counts as 0, so the (int) cast below never sees
                // a value too large for an int.
                if(InstEnums.IsNotANumber(volume) || InstEnums.IntOverflow(volume)) {
                    //Allow for greatter then total bar that cannot be trusted
                    volume = 0;
                }
                price = price + (int) volume;
                 
                // The running total is capped at maxVolume. For example, a held 900 plus a tick
                // volume of 200 with maxVolume 1000 returns 1000.
                if(price > maxVolume) {
                    //Allow for greatter then total bar that cannot be trusted
                    price = maxVolume;
                }
                // The side totals are computed first and then zeroed when the tick's Bate
                // extensions do not match the side. A mismatched side therefore returns 0, not the
                // held total.
                if (descriptor.Id == TSCId.BUY_VOLUME) {
                    if (!newTick.Bate.HasBateExtension(BateExtension.BUYSIDE))
                        price = 0;
                }
                else if (descriptor.Id == TSCId.SELL_VOLUME) {
                    if (!newTick.Bate.HasBateExtension(BateExtension.SELLSIDE))
                        price = 0;
                }
                else if (descriptor.Id == TSCId.ATO_VOLUME) {
                    // ATO volume is zeroed when HasBateExtension reports the combined BUYSIDE and
                    // SELLSIDE flags.
                    if (newTick.Bate.HasBateExtension(BateExtension.SELLSIDE | BateExtension.BUYSIDE))
                        price = 0;
                } 
                return price;
            }
            else if (descriptor.Id == TSCId.TOTAL_VALUE || descriptor.Id == TSCId.BUY_VALUE
                || descriptor.Id == TSCId.SELL_VALUE || descriptor.Id == TSCId.ATO_VALUE) {
                
                barModified = true;

                /* Compute the total dollar of the trade */
                int trade_value1 = 0;

                // A NaN doublePrice skips the computation entirely, so the value returned is 0
                // before the side filters apply.
                if (!double.IsNaN(doublePrice)) { //(price * volume)
                    if (InstEnums.IsNotANumber(price)) {
                        price = 0;
                    }

                    if (InstEnums.IsNotANumber(volume) || InstEnums.IntOverflow(volume)) {
                        //Allow for greatter then total bar that cannot be trusted
                        volume = 0;
                    }

                    // The trade value is volume times doublePrice, truncated to int and added to
                    // the held value. For example, 0 plus 10 at 2.5 gives 25.
                    double tradeValue = price + Math.Truncate(volume * doublePrice);
                    // The cap scales with the price. With maxVolume 1000 and doublePrice 2.5,
                    // values above 2500 become 2500. No value goes past int.MaxValue.
                    if (tradeValue > maxVolume * doublePrice) {
                        tradeValue = maxVolume * doublePrice;
                    }
                    price = (int)Math.Min(tradeValue, int.MaxValue);
                    trade_value1 = price;
                }

                if (descriptor.Id == TSCId.BUY_VALUE) {
                    if (!newTick.Bate.HasBateExtension(BateExtension.BUYSIDE))
                        trade_value1 = 0;
                }
                else if (descriptor.Id == TSCId.SELL_VALUE) {
                    if (!newTick.Bate.HasBateExtension(BateExtension.SELLSIDE))
                        trade_value1 = 0;
                }
                else if (descriptor.Id == TSCId.ATO_VALUE) {
                    if (newTick.Bate.HasBateExtension(BateExtension.SELLSIDE | BateExtension.BUYSIDE))
                        trade_value1 = 0;
                }
                return trade_value1;
            }
            else if(descriptor.Id == TSCId.OPEN_INTEREST) {
            }
            else {
                // An unsupported descriptor is logged at Info here, not Warn, and like
                // OPEN_INTEREST it falls through to int.MinValue.
                log.Info(descriptor + " not supported");
            }
            return int.MinValue;
        }
    }
}
