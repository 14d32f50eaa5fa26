/*
 * Sends edited price rows for an instrument to the server, either as bars or, for the
 * time-and-sales width, as ticks. EditSingleBar and EditBars cast the instrument to BaseInst and
 * let CheckValues turn the bar width into a minute count and reject empty input. They then route
 * width 0 to UpdateTicks and send other widths through BuildPackedBar, ending in one send call on
 * the BaseInst. Each value arrives as a PriceWithBate: its int form is used unless
 * InstEnums.IsNotANumber rejects it, in which case the price is computed from the double form and
 * the scale. Failures in the public methods are logged and reported as false, not thrown.
 */
using System;
using System.Collections.Generic;

using SelreVel.Logging;

using SelreVel.Core.API.Main;
using SelreVel.Core.API.TSC;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.BarCaches;

namespace SelreVel.Core.API.Instruments
{
    public class ServerUpdater
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Carries one value in one of three forms: a double with its bate, an int, or a long. Each
        /// constructor fills one form and sets the others to NaN or the type's MinValue. The int
        /// and long constructors use AspenBate.LastBate as the bate.
        /// </summary>
        public class PriceWithBate
        {
            private double doublePrice;
            private int intPrice;
            private long longPrice;
            private AspenBate bate;

            public PriceWithBate(double doublePrice, AspenBate bate)
            {
                this.doublePrice = doublePrice;
                this.bate = bate;
                intPrice = int.MinValue;
                longPrice = long.MinValue;
            }

            public PriceWithBate(int intPrice)
            {
                doublePrice = double.NaN;
                bate = AspenBate.LastBate;
                longPrice = long.MinValue;
                this.intPrice = intPrice;
            }

            public PriceWithBate(long longPrice)
            {
                doublePrice = double.NaN;
                bate = AspenBate.LastBate;
                intPrice = int.MinValue;
                this.longPrice = longPrice;
            }

            public double DoublePrice => doublePrice;

            public int IntPrice
            {
                get => intPrice;
                set => intPrice = value;
            }

            public long LongPrice
            {
                get => longPrice;
                set => longPrice = value;
            }


            public AspenBate Bate => bate;
        }

        /// <summary>
        /// No instance can be created outside the class; everything is reached through the static
        /// methods.
        /// </summary>
        private ServerUpdater()
        { }

        /// <summary>
        /// Turns each row into a TimeAndSalesTick and sends them all in one SendApplyTicksRqst
        /// call. The LAST column is required and supplies the price; the VOLUME column is optional.
        /// times must hold an entry for each row of valueRows, matched by index.
        /// </summary>
        private static bool UpdateTicks(IInstrument inst, AspenScale scale, List<DateTime> times, List<TSCDescriptor> tscDescriptors,
            List<List<PriceWithBate>> valueRows)
        {
            var indexLast = tscDescriptors.IndexOf(TSCDescriptor.LAST);
            if (indexLast < 0)
            {
                log.Warn("UpdateTicks must have last provided");
                return false;
            }
            var indexVol = tscDescriptors.IndexOf(TSCDescriptor.VOLUME);
            BaseInst bInst = inst as BaseInst;
            if (bInst == null)
            {
                log.Warn("UpdateTicks IInstrument is not a BaseInst");
                return false;
            }
            List<BaseBar> ticks = new List<BaseBar>();

            //Begin applying ticks
            for (int rowI = 0; rowI < valueRows.Count; rowI++)
            {
                var time = times[rowI];
                var valueRow = valueRows[rowI];
                // Row values are read by the index of their descriptor, so each row must follow
                // the order of tscDescriptors.
                var priceWP = valueRow[indexLast];
                int val = priceWP.IntPrice;

                if (InstEnums.IsNotANumber(val))
                {
                    val = AspenPrice.ComputeFeedPrice(scale, priceWP.DoublePrice);
                }

                // Without a VOLUME descriptor, each tick carries a volume of 1.
                long vol = 1;
                if (indexVol >= 0)
                {
                    vol = valueRow[indexVol].LongPrice;
                }

                // The tick takes its bate from the LAST value, not from the volume value.
                TimeAndSalesTick bar = new TimeAndSalesTick(time, val, vol, priceWP.Bate);
                ticks.Add(bar);
            }
            bInst.SendApplyTicksRqst(ticks);
            return true;
        }

        /// <summary>
        /// Maps barWidth to the minute count the send calls use: daily width 1 gives 1440, one day
        /// of minutes. A minute width equal to the server's intraday width gives that width, time
        /// and sales gives 0, and any other width fails with -1. After that it fails on null or
        /// empty descriptors or values, though barWidthNum is already set by then.
        /// </summary>
        private static bool CheckValues(CoreMain coreMain, BarWidthVal barWidth, List<TSCDescriptor> tscDescriptors, List<PriceWithBate> values,
            out int barWidthNum)
        {
            if (barWidth.WidthType == BarWidthVal.BarWidthType.DAILY && barWidth.BarWidth == 1)
            {
                barWidthNum = 1440;
            }
            else if (barWidth.WidthType == BarWidthVal.BarWidthType.MINUTE && barWidth.BarWidth == coreMain.ServerIntradayBarWidth)
            {
                barWidthNum = coreMain.ServerIntradayBarWidth;
            }
            else if (barWidth == BarWidthVal.TimeAndSalesBarWidth)
            {
                barWidthNum = 0;
            }
            else
            {
                log.Warn("Cannot edit bars for current bar width :" + barWidth);
                barWidthNum = -1;
                return false;
            }
            if (tscDescriptors == null || tscDescriptors.Count == 0)
            {
                log.Warn("No Descriptors provided");
                return false;
            }

            if (values == null || values.Count == 0)
            {
                log.Warn("No values provided");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the same checks as the single-row overload on a list of rows. Only the outer list
        /// is tested for emptiness, not each row.
        /// </summary>
        private static bool CheckValues(CoreMain coreMain, BarWidthVal barWidth, List<TSCDescriptor> tscDescriptors, List<List<PriceWithBate>> values,
            out int barWidthNum)
        {
            if (barWidth.WidthType == BarWidthVal.BarWidthType.DAILY && barWidth.BarWidth == 1)
            {
                barWidthNum = 1440;
            }
            else if (barWidth.WidthType == BarWidthVal.BarWidthType.MINUTE && barWidth.BarWidth == coreMain.ServerIntradayBarWidth)
            {
                barWidthNum = coreMain.ServerIntradayBarWidth;
            }
            else if (barWidth == BarWidthVal.TimeAndSalesBarWidth)
            {
                barWidthNum = 0;
            }
            else
            {
                log.Warn("Cannot edit bars for current bar width :" + barWidth);
                barWidthNum = -1;
                return false;
            }
            if (tscDescriptors == null || tscDescriptors.Count == 0)
            {
                log.Warn("No Descriptors provided");
                return false;
            }

            if (values == null || values.Count == 0)
            {
                log.Warn("No values provided");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one bar from a row, or returns null when the descriptor and value counts differ.
        /// Fields with no descriptor stay at Instrument.SkipNum. For example, descriptors with ids
        /// 4 and 5 set only last and volume, leaving open, high, low and openint at SkipNum.
        /// </summary>
        private static ApplyBarsDataRqst.PackedBar BuildPackedBar(DateTime time, AspenScale scale, bool isDaily,
                    List<TSCDescriptor> tscDescriptors, List<PriceWithBate> values)
        {
            if (tscDescriptors.Count != values.Count)
            {
                log.Warn("Descriptors count (" + tscDescriptors.Count + ") != values count (" + values.Count + ")");
                return null;
            }

            int open = Instrument.SkipNum,
                high = Instrument.SkipNum,
                low = Instrument.SkipNum,
                last = Instrument.SkipNum,
                volume = Instrument.SkipNum,
                openint = Instrument.SkipNum;

            for (int descIndex = 0; descIndex < tscDescriptors.Count; descIndex++)
            {
                TSCDescriptor desc = tscDescriptors[descIndex];
                PriceWithBate priceWP = values[descIndex];
                int val = priceWP.IntPrice;

                if (InstEnums.IsNotANumber(val))
                {
                    val = AspenPrice.ComputeFeedPrice(scale, priceWP.DoublePrice);
                }

                // Descriptor ids 1 to 6 map to open, high, low, last, volume and open interest.
                // Any other id is logged and left out of the bar.
                switch (desc.Id)
                {
                    case 1: open = val; break;
                    case 2: high = val; break;
                    case 3: low = val; break;
                    case 4: last = val; break;
                    case 5: volume = val; break;
                    case 6: openint = val; break;
                    default:
                        log.Warn("Skipping non-bar val descriptor:" + desc);
                        break;
                }
            }

            return new ApplyBarsDataRqst.PackedBar(
                time,
                isDaily,
                open, high, low, last, volume, openint
                );
        }

        /// <summary>
        /// Edits the one bar at time for inst and returns true once a request has been sent. It
        /// returns false, with a log entry, for a non-BaseInst instrument, a width or input
        /// rejected by CheckValues, a row whose count doesn't match its descriptors, or any
        /// exception.
        /// </summary>
        public static bool EditSingleBar(IInstrument inst
                    , AspenScale scale
                    , BarWidthVal barWidth
                    , DateTime time
                    , List<TSCDescriptor> tscDescriptors
                    , List<PriceWithBate> values)
        {
            try
            {
                BaseInst bInst = inst as BaseInst;
                if (bInst == null)
                {
                    log.Warn("EditSingleBar IInstrument is not a BaseInst");
                    return false;
                }
                int barWidthNum;
                if (!CheckValues(bInst.CoreMain, barWidth, tscDescriptors, values, out barWidthNum))
                {
                    return false;
                }

                // Width 0 means time and sales: the row goes out as a tick instead of a packed bar.
                if (barWidthNum == 0)
                {
                    return UpdateTicks(inst, scale, new List<DateTime> { time }, tscDescriptors, new List<List<PriceWithBate>> { values });
                }

                ApplyBarsDataRqst.PackedBar bar = BuildPackedBar(
                    time
                    , scale
                    , barWidth.isDaily
                    , tscDescriptors
                    , values
                    );

                if (bar == null)
                {
                    return false;
                }

                // barWidthNum comes from CheckValues, so it is 1440 or the intraday width
                // here.
                bInst.SendApplyBarsRqstSingle(bar, barWidthNum);
                return true;
            }
            catch (Exception e)
            {
                log.Warn(e);
            }
            return false;
        }

        /// <summary>
        /// Edits many bars in one call. times[i] pairs with valueRows[i], so times needs at least
        /// as many entries as valueRows.
        /// </summary>
        public static bool EditBars(IInstrument inst
                    , AspenScale scale
                    , BarWidthVal barWidth
                    , List<DateTime> times
                    , List<TSCDescriptor> tscDescriptors
                    , List<List<PriceWithBate>> valueRows)
        {
            try
            {
                BaseInst bInst = inst as BaseInst;
                if (bInst == null)
                {
                    log.Warn("EditBars IInstrument is not a BaseInst");
                    return false;
                }
                int barWidthNum;
                if (!CheckValues(bInst.CoreMain, barWidth, tscDescriptors, valueRows, out barWidthNum))
                {
                    return false;
                }

                if (barWidthNum == 0)
                {
                    return UpdateTicks(inst, scale, times, tscDescriptors, valueRows);
                }

                List<ApplyBarsDataRqst.PackedBar> packedBars = new List<ApplyBarsDataRqst.PackedBar>();
                // Every bar is built before anything is sent, so one bad row makes the method
                // return false with nothing sent.
                for (int rowI = 0; rowI < valueRows.Count; rowI++)
                {
                    var time = times[rowI];
                    var valueRow = valueRows[rowI];

                    ApplyBarsDataRqst.PackedBar bar = BuildPackedBar(
                        time
                        , scale
                        , barWidth.isDaily
                        , tscDescriptors
                        , valueRow
                        );

                    if (bar == null)
                    {
                        return false;
                    }
                    packedBars.Add(bar);
                }

                // All rows go out in a single request, using the width that CheckValues produced.
                bInst.SendApplyBarsRqst(packedBars, barWidthNum);
                return true;
            }
            catch (Exception e)
            {
                log.Warn(e);
            }
            return false;
        }
    }
}
