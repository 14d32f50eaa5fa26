/*
 * Collects the descriptive fields of one instrument in settable properties, each starting from a
 * default. Several defaults act as not-set markers: ExchangeNumber starts at ValNotSet,
 * InstrumentType at UNKNOWN, Currency at UnknownCurrency, and ExpirationDate at the default
 * DateTime. Symbol, Description and UnderlyingSymbol start as null.
 */
using System;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.Currencies;
using SelreVel.Core.API.ServerConnection;

namespace SelreVel.Core.API.Instruments
{
    public class UpdateFieldHolder
    {
        /// <summary>
        /// int.MinValue marks an integer field that has no value yet; the constructor uses it for
        /// ExchangeNumber.
        /// </summary>
        public const int ValNotSet = int.MinValue;
        /// <summary>
        /// Size of the OpenCloseTimes array the constructor allocates. The setter can still replace
        /// it with an array of any length.
        /// </summary>
        public const int MAX_SESS = 4;

        private string symbol;
        private string description;
        private AspenScale scale;
        private int exchangeNum;
        private InstrumentType instType;
        private Boolean base100;
        private Currency currencyVal;
        private decimal amountPt;
        private int minTick;
        /// <summary>
        /// Not set in the constructor, so it starts as default(DateTime), the same value as
        /// NotSetExpDate.
        /// </summary>
        private DateTime expDate;
        private OpenCloseTime[] oct;
        private int strikePrice;
        private string underSym;
        private AspenScale strikeScale;
        private Boolean isEuropean;

        /// <summary>
        /// An ExpirationDate that was never assigned equals this value, since both are
        /// DateTime.MinValue.
        /// </summary>
        internal static DateTime NotSetExpDate = DateTime.MinValue;


        public UpdateFieldHolder()
        {
            // The price scale and the strike scale both default to AspenScaleDecimal2 until they
            // are set.
            scale = AspenScale.AspenScaleDecimal2;
            exchangeNum = ValNotSet;
            instType = InstrumentType.UNKNOWN;
            base100 = false;
            currencyVal = Currency.UnknownCurrency;
            amountPt = 0;
            minTick = 0;
            // Allocates four elements, each holding the default for OpenCloseTime until filled.
            oct = new OpenCloseTime[MAX_SESS];
            strikePrice = 0;
            strikeScale = AspenScale.AspenScaleDecimal2;
            isEuropean = false;
        }

        public string Symbol
        {
            get { return symbol; }
            set { symbol = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public AspenScale Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public int ExchangeNumber
        {
            get { return exchangeNum; }
            set { exchangeNum = value; }
        }

        public InstrumentType InstrumentType
        {
            get { return instType; }
            set { instType = value; }
        }

        public Boolean Base100
        {
            get { return base100; }
            set { base100 = value; }
        }

        public Currency Currency
        {
            get { return currencyVal; }
            set { currencyVal = value; }
        }

        public decimal AmountPerPoint
        {
            get { return amountPt; }
            set { amountPt = value; }
        }

        public int MinimumTick
        {
            get { return minTick; }
            set { minTick = value; }
        }

        public DateTime ExpirationDate
        {
            get { return expDate; }
            set { expDate = value; }
        }

        /// <summary>
        /// Returns the stored array itself, so changes a caller makes to its elements change this
        /// holder.
        /// </summary>
        public OpenCloseTime[] OpenCloseTimes
        {
            get { return oct; }
            set { oct = value; }
        }

        public int StrikePrice
        {
            get { return strikePrice; }
            set { strikePrice = value; }
        }

        public string UnderlyingSymbol
        {
            get { return underSym; }
            set { underSym = value; }
        }

        public AspenScale StrikeScale
        {
            get { return strikeScale; }
            set { strikeScale = value; }
        }

        public Boolean IsEuropean
        {
            get { return isEuropean; }
            set { isEuropean = value; }
        }
    }
}
