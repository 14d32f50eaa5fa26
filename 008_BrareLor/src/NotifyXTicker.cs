using System;

namespace BrareLor
{
    /// <summary>
    /// A live ticker update; every value arrives as text and needs parsing by its format.
    /// </summary>
    public class NotifyXTicker : BaseAspenMessage                 //CSAMsgNotifyXTicker
    {
        /// <summary>
        /// Matches the XTickerID given at registration.
        /// </summary>
        public Int32 XTickerID;
        public String By_Exchange;      //user data
        public String By_Symbol;        //user data
        /// <summary>
        /// F.4 means a fixed-point price scaled by 10000, so 123.45 arrives as 1234500.
        /// </summary>
        public String Trade;        /* F.4 or  price */
        public String BidAsk;       /* F.4 or  price */
        public String Prev;     /* F.4 or  price */
        public String TradeSide;    /* B or S */
        public String Volume;       /*    volume (Unit volume), if has split don't have unit, otherwise it has */
        /// <summary>
        /// After a split the unit comes before the symbol, for example Unit#Symbol.
        /// </summary>
        public String Symbol;       /* Symbol format Unit#Symbol if has split update */
        public String TradeTime;        /* HH:MM.SS[B|S]* */
        public String BATE;     /* BATE for US stock */
        public String Dospin;       /* Dospin for Thai Stock */
        /// <summary>
        /// Sizes are slash-separated; NoQuote means no book is present.
        /// </summary>
        public String BidAskSize;                 /* xxxx/xxxx or NoQuote */
        public String No_Dups;      /* Dups (combine Open & Low or High & Close) or NoDups */
        public String Units;        /* the string len of is last updated unit (1-255) */
        /// <summary>
        /// When Dups applies, a "#L" or "#H" suffix follows the number and must be removed before
        /// parsing.
        /// </summary>
        public String Open;     /* null it mean not condition, F4 it is price * 10000, if it has Dups
                                it has add "#L" or "#H" at the end of number */
        public String BuySell_IND;  /* If this is not NULL mean this transaction is B=Buy S=Sell otherwhy it's a Neutral Tx */
    }
}
