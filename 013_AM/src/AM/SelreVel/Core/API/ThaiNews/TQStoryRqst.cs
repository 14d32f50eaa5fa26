/*
 * Builds a story request buffer or wraps an existing one. The layout is a 2-byte client id at 1,
 * session and query bytes at 3 and 4, a 32-byte news id at 5, one option byte at 37, and the query
 * text as a variable-length string from 38. The size 39 + length + 1 leaves room for a 1-byte
 * length prefix.
 */
using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// TQNews story request.
    /// </summary>
    public sealed class TQStoryRqst : TQNewsMessageBase
    {
        private bool _isSupportSymbolInHeadline = false;

        /// <summary>
        /// TQNews story request.
        /// </summary>
        /// <param name="data">A byte stream of TQNews story response.</param>
        public TQStoryRqst(byte[] data, bool isSupportSymbolInHeadline = false)
            : base(data)
        {
            _isSupportSymbolInHeadline = isSupportSymbolInHeadline;
        }

        /// <summary>
        /// TQNews story request.
        /// </summary>
        /// <param name="clientID">Client id.</param>
        /// <param name="sessionID">Session id.</param>
        /// <param name="queryID">Query id.</param>
        /// <param name="newsID">News id.</param>
        /// <param name="isStemming">Stemming flag.</param>
        /// <param name="queryText">Query text.</param>
        public TQStoryRqst(int clientID, int sessionID, int queryID, byte[] newsID,
            bool isStemming, bool isSupportSymbolInHeadline, bool isSymbolInHeadline,
            bool isCategoriesInHeadline, bool isKeywordInHeadline, string queryText)
            : base(TQNewsMsgType.TQ_STORY_REQUEST, 39 + queryText.Length + 1)
        {
            _isSupportSymbolInHeadline = isSupportSymbolInHeadline;
            int idx = 1;
            BytePacker.pack2ByteNum(data, idx, clientID);
            idx += 2;
            data[idx++] = (byte)sessionID;
            data[idx++] = (byte)queryID;
            // newsID must hold at least 32 bytes, or Buffer.BlockCopy throws.
            Buffer.BlockCopy(newsID, 0, data, idx, 32);
            idx += 32;
            // With the flag set, the option byte combines the stemming value 1 with the
            // SearchFlags bits for symbol, categories and keyword; without it, the byte is just 0
            // or 1.
            if (_isSupportSymbolInHeadline)
            {
                data[idx] = (byte)(isStemming ? 1 : 0);
                data[idx] = isSymbolInHeadline ? (byte)(data[idx] | (int)SearchFlags.Symbol) : data[idx];
                data[idx] = isCategoriesInHeadline ? (byte)(data[idx] | (int)SearchFlags.Categories) : data[idx];
                // The left-hand element is fixed before the right side runs idx++, so the combined
                // byte is written at 37 and idx moves to 38 in either branch.
                data[idx] = isKeywordInHeadline ? (byte)(data[idx++] | (int)SearchFlags.Keyword) : data[idx++];
            }
            else
                data[idx++] = (byte)(isStemming ? 1 : 0);
            int skipByte;
            // The query text is the last field, so the returned prefix size is not used.
            packVarLengthString(queryText, idx, out skipByte);
        }

        public override int getMessageType()
        {
            return TQNewsMsgType.TQ_STORY_REQUEST;
        }
    }

}
