/*
 * Parses one headline-notice message into a single TQHeadline when the object is built, and
 * exposes the header fields by reading the buffer directly. The fixed header holds a 2-byte client
 * id at offset 1, session and query bytes at 3 and 4, a 32-byte news id at 5, a flag byte at 37,
 * and two 4-byte times at 38 and 42. Variable-length strings start at 46 and are read in sequence.
 * The symbol, categories and keyword strings are read only when the constructor's support flag is
 * set; otherwise they stay empty.
 */
using System;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.Util;
using mellaRex;

namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class TQHeadlineNotice : TQNewsMessageBase
    {
        /// <summary>
        /// Byte offsets into the message buffer; the 32-byte news id starting at 5 is why the flag
        /// sits at 5 + 32 = 37.
        /// </summary>
        private const int SESSIONID_OFFSET = 3;
        private const int QUERYID_OFFSET = 4;
        private const int NEWSID_OFFSET = 5;
        private const int FLAG_OFFSET = 37;
        private const int STORYTIME_OFFSET = 38;
        private const int DISPLAYTIME_OFFSET = 42;
        private const int SOURCE_OFFSET = 46;

        private TQHeadline tqHeadline;

        private bool _isSupportSymbolInHeadline = false;

        /// <summary>
        /// TQNews notice.
        /// </summary>
        /// <param name="data">A byte stream of TQNews notice.</param>
        public TQHeadlineNotice(byte[] data, bool isSupportSymbolInHeadline = false)
            : base(data)
        {
            // Set this before init(), because init() reads it to decide whether the trailing
            // strings exist.
            _isSupportSymbolInHeadline = isSupportSymbolInHeadline;
            init();
        }

        private void init()
        {
            byte[] newsID = new byte[32];
            Buffer.BlockCopy(data, 5, newsID, 0, 32);
            int flag = data[FLAG_OFFSET];
            int storyTime = BytePacker.unpack4ByteNum(data, STORYTIME_OFFSET);
            int displayTime = BytePacker.unpack4ByteNum(data, DISPLAYTIME_OFFSET);

            int skipByte;
            string source = unpackVarLengthString(SOURCE_OFFSET, out skipByte);
            // Next offset is the start plus the length-prefix size plus the string length; for
            // example, a 1-byte prefix and a 4-character source put the headline at 46 + 1 + 4 =
            // 51.
            int off = SOURCE_OFFSET + skipByte + source.Length;

            string headline = unpackVarLengthString(off, out skipByte);

            string symbol = string.Empty;
            string categories = string.Empty;
            string keyword = string.Empty;
            if (_isSupportSymbolInHeadline)
            {
                // off still points at the headline's prefix, so it is moved past the headline
                // before the symbol is read.
                off += skipByte + headline.Length;
                symbol = unpackVarLengthString(off, out skipByte);
                off += skipByte + symbol.Length;
                categories = unpackVarLengthString(off, out skipByte);
                off += skipByte + categories.Length;
                keyword = unpackVarLengthString(off, out skipByte);
            }

            tqHeadline = new TQHeadline(newsID, flag, storyTime, displayTime, source, headline,
                symbol, categories, keyword);
        }


        public override int getMessageType()
        {
            return TQNewsMsgType.TQ_HEADLINE_NOTICE;
        }

        /// <summary>
        /// Client id.
        /// </summary>
        public int ClientID
        {
            get
            {
                // The client id is a 2-byte number at offset 1, just before the session byte at 3.
                return BytePacker.unpack2ByteNum(data, 1);
            }
        }

        /// <summary>
        /// Session id.
        /// </summary>
        public int SessionID
        {
            get
            {
                return data[SESSIONID_OFFSET];
            }
        }

        /// <summary>
        /// Query id.
        /// </summary>
        public int QueryID
        {
            get
            {
                return data[QUERYID_OFFSET];
            }
        }

        public TQHeadline Headline
        {
            get { return tqHeadline; }
        }

        public int Flag
        {
            // This reads the same byte that init() passed into the TQHeadline.
            get { return data[FLAG_OFFSET]; }
        }
    }
}
