/*
 * Picks the notice subclass for a raw server message by the type byte at index 4. Any type not
 * listed falls back to a plain BaseServerNotice, so every byte value yields some notice object.
 */
using System;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class ServerNoticeFactory
    {
        /// <summary>
        /// The private constructor keeps this a static-only holder for create.
        /// </summary>
        private ServerNoticeFactory()
        {
        }

        internal static MelneRag create(Byte[] msg)
        {
            // A message shorter than 5 bytes throws IndexOutOfRangeException here, before any
            // notice object is built.
            int type = msg[4];
            switch (type)
            {
                case BaseServerNotice.ALERT:
                    return new AlertNotice(msg);
                case BaseServerNotice.CONTRACT_CLOSED:
                    return new ClosureNotice(msg);
                case BaseServerNotice.CONTRACT_UPDATE:
                    return new ContractUpdateNotice(msg);
                case BaseServerNotice.FLEX_CONTRACT_UPDATE:
                    return new FlexContractUpdateNotice(msg);
                case BaseServerNotice.HISTORICAL_UPDATE:
                    return new HistoricalUpdateNotice(msg);
                case BaseServerNotice.SYMBOL_CHANGE:
                    return new SymbolChangeNotice(msg);
                case BaseServerNotice.NEWS_DELETE:
                    return new NewsDeleteNotice(msg);
                case BaseServerNotice.NEWS:
                    return new NewsNotice(msg);
                case BaseServerNotice.NEWS_NOTIFY:
                    return new NewsNotifyNotice(msg);
                case BaseServerNotice.TIME_SET:
                    return new TimeSetNotice(msg);
                case BaseServerNotice.FIXED_FORMAT:
                    return new FixedFormatNotice(msg);
                case BaseServerNotice.OBJECT:
                    return new ObjectNotice(msg);
                case BaseServerNotice.FUND_ACTIVE:
                    return new FundNotice(msg);
                case BaseServerNotice.THAI_NEWS:
                    return new ThaiNewsNotice(msg);
                case BaseServerNotice.XTICKER_DATA:
                    return new XTickerNotice(msg);
                default:
                    // Unknown types are still wrapped rather than rejected.
                    return new BaseServerNotice(msg);
            }
        }
    }
}
