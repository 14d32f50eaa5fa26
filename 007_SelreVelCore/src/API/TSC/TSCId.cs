namespace SelreVel.Core.API.TSC
{
    /// <summary>The ids of the built-in series (TSCDescriptor.*_ID), by field name.</summary>
    public static class TSCId
    {
        public const int OPEN = TSCDescriptor.OPEN_ID;
        public const int HIGH = TSCDescriptor.HIGH_ID;
        public const int LOW = TSCDescriptor.LOW_ID;
        public const int LAST = TSCDescriptor.LAST_ID;
        /// <summary>The close is the last price.</summary>
        public const int CLOSE = TSCDescriptor.LAST_ID;
        public const int VOLUME = TSCDescriptor.VOLUME_ID;
        public const int OPEN_INTEREST = TSCDescriptor.OPEN_INT_ID;
        public const int BUY_VOLUME = TSCDescriptor.BUY_VOLUME_ID;
        public const int SELL_VOLUME = TSCDescriptor.SELL_VOLUME_ID;
        public const int ATO_VOLUME = TSCDescriptor.ATO_VOLUME_ID;
        public const int TOTAL_VALUE = TSCDescriptor.VALUE_ID;
        public const int BUY_VALUE = TSCDescriptor.BUY_VALUE_ID;
        public const int SELL_VALUE = TSCDescriptor.SELL_VALUE_ID;
        public const int ATO_VALUE = TSCDescriptor.ATO_VALUE_ID;
        /// <summary>The DOM heat series has no built-in descriptor; this id sits just below the custom ids.</summary>
        public const int DOM_HEAT_SPREAD_BID_ONLY = 1999;
    }

    /// <summary>The point-and-figure series ids under the name the Renko bars use.</summary>
    public static class TSCDescriptorDefines
    {
        public const int PF_OPEN_ID = TSCDescriptor.PF_OPEN_ID;
        public const int PF_HIGH_ID = TSCDescriptor.PF_HIGH_ID;
        public const int PF_LOW_ID = TSCDescriptor.PF_LOW_ID;
        public const int PF_CLOSE_ID = TSCDescriptor.PF_CLOSE_ID;
        public const int PF_DIRECTION_ID = TSCDescriptor.PF_DIRECTION_ID;
    }
}
