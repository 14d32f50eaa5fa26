/*
 * Chooses the notice class for a raw server notice by the type byte at offset 4 and wraps the
 * buffer in it. Types without a dedicated class become a plain BaseServerNotice, so every
 * non-empty buffer yields an object.
 */
namespace AM.SelreVel.Core.Msg.asapNotice
{
    internal class ServerNoticeFactory
    {
        private ServerNoticeFactory() 
        { }

        internal static MelneRag create(byte[] msg)
        {
            // Reads byte 4 directly, so msg must be non-null and at least five bytes long;
            // otherwise this line throws.
            int noticeType = (int)msg[4];
            switch (noticeType)
            {
                case 9:
                    return new AlertNotice(msg);
                case 10:
                    return new ClosureNotice(msg);
                case 0:
                    return new ContractUpdateNotice(msg);
                case 26:
                    return new FlexContractUpdateNotice(msg);
                case 4:
                    return new HistoricalUpdateNotice(msg);
                case 8:
                    return new SymbolChangeNotice(msg);
                case 3:
                    return new NewsDeleteNotice(msg);
                case 2:
                    return new NewsNotice(msg);
                case 21:
                    return new NewsNotifyNotice(msg);
                case 7:
                    return new TimeSetNotice(msg);
                case 1:
                    return new FixedFormatNotice(msg);
                case 11:
                    return new ObjectNotice(msg);
                case 19:
                    return new FundNotice(msg);
                case 28:
                    return new ThaiNewsNotice(msg);
                // 146 is the NoticeType that BlackboxNotice stamps on notices it builds itself, so
                // those come back through this factory as BlackboxNotice.
                case 146:
                    return new BlackboxNotice(msg);
                case 30:
                    return new XTickerNotice(msg);
                default:
                    return new BaseServerNotice(msg);
            }
        }
    }
}
