using System;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.API.BarCaches
{
    /// <summary>
    /// One time-and-sales tick: time, raw feed price, size and bate. A price of InstEnums.NoNum
    /// marks a slot without a tick (EMPTY_TICK, SKIP_TICK), which tick lists pass over.
    /// </summary>
    public class TimeAndSalesTick : BaseBar
    {
        public static readonly TimeAndSalesTick EMPTY_TICK = new TimeAndSalesTick(AspenDate.NO_DATE, InstEnums.NoNum, 0L, AspenBate.LastBate);
        public static readonly TimeAndSalesTick SKIP_TICK = new TimeAndSalesTick(AspenDate.NO_DATE, InstEnums.NoNum, 0L, AspenBate.LastBate);

        private int price;
        private long size;
        private AspenBate bate;

        public TimeAndSalesTick(DateTime time, int price, long size, AspenBate bate)
            : base(time)
        {
            this.price = price;
            this.size = size;
            this.bate = bate;
        }

        public TimeAndSalesTick(TimeAndSalesTick copy)
            : this(copy.Time, copy.price, copy.size, copy.bate)
        {
        }

        public int Price
        {
            get { return price; }
        }

        public long Size
        {
            get { return size; }
        }

        public AspenBate Bate
        {
            get { return bate; }
        }

        internal override BaseBar AddAdjustmentFactory(int adjustment)
        {
            return new TimeAndSalesTick(Time, price + adjustment, size, bate);
        }

        /// <summary>
        /// Joins the pieces of a split trade as the contract record does: a tick with the SPLIT
        /// extension is the tail of a trade whose earlier piece has the same price and time and the
        /// same bate but for ROUND_UP. Ticks come oldest first, or newest first when reverse.
        /// The merged trade (sizes summed, SPLIT dropped) is kept in lastTick; true if merged.
        /// </summary>
        public static bool MergeTimeAndSaleTick(TimeAndSalesTick lastTick, TimeAndSalesTick newTick, bool reverse)
        {
            TimeAndSalesTick tail = reverse ? lastTick : newTick;
            TimeAndSalesTick head = reverse ? newTick : lastTick;
            if (!tail.bate.HasBateExtension(AspenBate.BateExtension.SPLIT))
                return false;
            if (tail.price != head.price || tail.Time != head.Time
                || head.bate.PackedBate != (tail.bate.PackedBate & ~(int)AspenBate.BateExtension.ROUND_UP))
                return false;
            lastTick.size = InstEnums.IsNotANumber(head.size) ? tail.size : head.size + tail.size;
            lastTick.bate = new AspenBate(tail.bate.PackedBate & ~(int)AspenBate.BateExtension.SPLIT);
            return true;
        }

        /// <summary>One letter for the bate: t trade, b bid, a ask, s settle, o open, c close; blank otherwise.</summary>
        public string FormatBate()
        {
            switch (bate.MyBateCode)
            {
                case AspenBate.BateCode.TRADE: return "t";
                case AspenBate.BateCode.BID: return "b";
                case AspenBate.BateCode.ASK: return "a";
                case AspenBate.BateCode.SETTLE: return "s";
                case AspenBate.BateCode.OPEN: return "o";
                case AspenBate.BateCode.CLOSE: return "c";
                default: return " ";
            }
        }

        /// <summary>The bate's extension bits, as a number.</summary>
        public string FormatBateEx()
        {
            return ((int)bate.MyBateExtension).ToString();
        }

        /// <summary>The size, or an empty string when it is not a number.</summary>
        public string FormatVolume()
        {
            return InstEnums.IsNotANumber(size) ? "" : size.ToString();
        }

        public override bool Equals(object obj)
        {
            TimeAndSalesTick that = obj as TimeAndSalesTick;
            return that != null && base.Equals(that) && that.price == price && that.size == size && that.bate.Equals(bate);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ price;
        }

        public override string ToString()
        {
            return base.ToString() + " " + price + FormatBate() + ":" + size;
        }
    }
}
