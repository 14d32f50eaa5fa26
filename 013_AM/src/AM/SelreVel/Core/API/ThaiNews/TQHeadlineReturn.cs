/*
 * Parses a headline-return message into a list of TQHeadline records when the object is built.
 * After the fixed header (single bytes at 3, 4 and 5, a 2-byte estimated total at 6 and a flag at
 * 8), a variable-length count at 9 gives the number of records. Each record is a 32-byte news id,
 * two 4-byte times, and source and headline strings. When the constructor flag is set, each record
 * also has symbol, categories and keyword strings. Every record gets the message-level flag byte.
 */
using System;
using System.Collections.Generic;
using AM.SelreVel.Core.Util;
using mellaRex;

namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class TQHeadlineReturn : TQNewsMessageBase
    {
        private const int SESSIONID_OFFSET = 3;
        private const int QUERYID_OFFSET = 4;
        private const int ERROR_OFFSET = 5;
        private const int ESTTOTAL_OFFSET = 6;
        private const int FLAG_OFFSET = 8;
        private const int COUNT_OFFSET = 9;
        private List<TQHeadline> headlineList;

        private bool _isSupportSymbolInHeadline = false;

        public TQHeadlineReturn(byte[] data, bool isSupportSymbolInHeadline = false)
            : base(data)
        {
            _isSupportSymbolInHeadline = isSupportSymbolInHeadline;
            init();
        }

        private void init()
        {
            headlineList = new List<TQHeadline>();
            // A buffer shorter than 10 bytes cannot hold the count at offset 9, so the list is
            // left empty rather than null.
            if (data.Length < 10)
                return;

            int flag = data[FLAG_OFFSET];
            int skipByte = 0;
            // n comes from the message itself, so the loop below may stop before reaching it if
            // the data runs out.
            int n = unpackVarLength(COUNT_OFFSET, out skipByte);

            int off = COUNT_OFFSET + skipByte; //point to the 1st. news id
            for (int i = 0; i < n; i++)
            {
                // 40 is the fixed part of a record (32 id + 4 + 4). If fewer bytes remain, parsing
                // ends and the records already added are kept; with a 1-byte count prefix, the
                // first record starts at 10 and needs a length of at least 50.
                if (off + 40 > data.Length)
                    break;

                byte[] newsID = new byte[32];
                Buffer.BlockCopy(data, off, newsID, 0, 32);
                off += 32;

                int storyTime = BytePacker.unpack4ByteNum(data, off);
                off += 4;

                int displayTime = BytePacker.unpack4ByteNum(data, off);
                off += 4;

                string source = unpackVarLengthString(off, out skipByte);
                off += skipByte + source.Length;

                string headline = unpackVarLengthString(off, out skipByte);
                off += skipByte + headline.Length;

                string symbol = string.Empty;
                string categories = string.Empty;
                string keyword = string.Empty;
                if (_isSupportSymbolInHeadline)
                {
                    symbol = unpackVarLengthString(off, out skipByte);
                    off += skipByte + symbol.Length;
                    categories = unpackVarLengthString(off, out skipByte);
                    off += skipByte + categories.Length;
                    keyword = unpackVarLengthString(off, out skipByte);
                    // Moving past the keyword is needed so that the next record's news id is read
                    // from the right offset.
                    off += skipByte + keyword.Length;
                }

                TQHeadline headline1 = new TQHeadline(newsID, flag, storyTime, displayTime, source, headline,
                    symbol, categories, keyword);
                headlineList.Add(headline1);
            }
        }

        public override int getMessageType()
        {
            return TQNewsMsgType.TQ_HEADLINE_RETURN;
        }

        public List<TQHeadline> Headlines
        {
            get { return headlineList; }
        }

        /// <summary>
        /// Client id.
        /// </summary>
        public int ClientID
        {
            get
            {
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

        public int ErrorCode
        {
            get
            {
                return data[ERROR_OFFSET];
            }
        }

        public int Flag
        {
            get
            {
                return data[FLAG_OFFSET];
            }
        }

        public int EstimatedTotal
        {
            get
            {
                // The estimated total is a 2-byte number at offset 6 and is read from the buffer
                // on each call.
                return BytePacker.unpack2ByteNum(data, ESTTOTAL_OFFSET);
            }
        }

        public bool IsAlert
        {
            get
            {
                // Returns true if Flag contains every bit of any one of the three DefaultConfig
                // masks, checked in order; it returns false if none match.
                if ((Flag & DefaultConfig.FLAG_UPDATE_MESSAGE) == DefaultConfig.FLAG_UPDATE_MESSAGE)
                    return true;
                else if ((Flag & DefaultConfig.FLAG_MODIFY_MESSAGE) == DefaultConfig.FLAG_MODIFY_MESSAGE)
                    return true;
                else if ((Flag & DefaultConfig.FLAG_DELETE_MESSAGE) == DefaultConfig.FLAG_DELETE_MESSAGE)
                    return true;
                else
                    return false;
            }
        }
    }
}
