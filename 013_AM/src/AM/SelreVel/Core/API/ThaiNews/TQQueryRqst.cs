using System;
using AM.SelreVel.Core.Util;
using System.Windows;

namespace AM.SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// TQNews query request.
    /// </summary>
    public sealed class TQQueryRqst : TQNewsMessageBase
    {
        private bool _isSupportSymbolInHeadline = false;
        /// <summary>
        /// TQNews query request.
        /// </summary>
        /// <param name="data">A byte stream of TQNews query request message.</param>
        public TQQueryRqst(byte[] data, bool isSupportSymbolInHeadline = false) : base(data)
        {
            _isSupportSymbolInHeadline = isSupportSymbolInHeadline;
        }

        /// <summary>
        /// TQNews query request.
        /// </summary>
        /// <param name="clientID">Client id.</param>
        /// <param name="sessionID">Session id.</param>
        /// <param name="queryID">Query id.</param>
        /// <param name="isStemming">Doing query stemming or not.</param>
        /// <param name="isDynamic">Do dynamic query of not.</param>
        /// <param name="searchDirection">Search direction 0:+ 1:- 2:+/-.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="queryText">Query text.</param>
        /// <param name="totalRqst">Total requested news.</param>
        public TQQueryRqst(int clientID, int sessionID, int queryID, bool isStemming,
            bool isSupportSymbolInHeadline, bool isSymbolInHeadline, bool isCategoriesInHeadline,
            bool isKeywordInHeadline, bool isDynamic, int searchDirection, DateTime startTime,
            DateTime endTime, string queryText, int totalRqst)
        {
            _isSupportSymbolInHeadline = isSupportSymbolInHeadline;
            // Fixed part is 18 bytes: type, client ID (2), session, query, flags, dynamic,
            // direction, two 4-byte times and a 2-byte total, plus the length prefix of the query
            // text.
            int total = 18 + queryText.Length + getVarLengthSize(queryText.Length);
            data = new byte[total];

            // This constructor allocates the buffer itself instead of using the base sizing
            // constructor, so the type must be set after the array exists.
            MsgType = TQNewsMsgType.TQ_QUERY_REQUEST;
            int idx = 1;
            BytePacker.pack2ByteNum(data, idx, clientID);
            idx += 2;
            data[idx++] = (byte)sessionID;
            data[idx++] = (byte)queryID;

            // With extended headlines, the stemming byte also carries bits asking the server to
            // search symbol, categories and keyword; idx moves on only once all bits are set.
            if (_isSupportSymbolInHeadline)
            {
                data[idx] = (byte)(isStemming ? 1 : 0);
                data[idx] = isSymbolInHeadline ? (byte)(data[idx] | (int)SearchFlags.Symbol) : data[idx];
                data[idx] = isCategoriesInHeadline ? (byte)(data[idx] | (int)SearchFlags.Categories) : data[idx];
				data[idx] = isKeywordInHeadline ? (byte)(data[idx++] | (int)SearchFlags.Keyword) : data[idx++];
            }
            else
                data[idx++] = (byte)(isStemming ? 1 : 0);

            data[idx++] = (byte)(isDynamic ? 1 : 0);
            data[idx++] = (byte)(searchDirection);
            // Times are sent as 4-byte time_t values, so dates beyond the 32-bit range do not fit.
            BytePacker.pack4ByteNum(data, idx, (int)DateTime2Timet(startTime));
            idx += 4;
            BytePacker.pack4ByteNum(data, idx, (int)DateTime2Timet(endTime));
            idx += 4;
            int skipByte;
            packVarLengthString(queryText, idx, out skipByte);
            idx += queryText.Length + skipByte;
            BytePacker.pack2ByteNum(data, idx, totalRqst);
        }

        /// <summary>
        /// TQNews paging request.
        /// </summary>
        /// <param name="clientID">Client id.</param>
        /// <param name="sessionID">Session id.</param>
        /// <param name="queryID">Query id.</param>
        /// <param name="isStemming">Doing query stemming or not.</param>
        /// <param name="isDynamic">Do dynamic query of not.</param>
        /// <param name="searchDirection">Search direction 0:+ 1:- 2:+/-.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="queryText">Query text.</param>
        /// <param name="totalRequest">Total requested news.</param>
        /// <param name="newsID">Reference news id.</param>
        /// <param name="displayTime">Reference news display time.</param>
        public TQQueryRqst(int clientID, int sessionID, int queryID, bool isStemming,
            bool isSupportSymbolInHeadline, bool isSymbolInHeadline, bool isCategoriesInHeadline,
            bool isKeywordInHeadline, bool isDynamic, int searchDirection, DateTime startTime,
            DateTime endTime, string queryText, int totalRequest, byte[] newsID, DateTime displayTime)
            : base(TQNewsMsgType.TQ_QUERY_REQUEST, 55 + queryText.Length + 1)
        {
            int idx = 1;
            BytePacker.pack2ByteNum(data, idx, clientID);
            idx += 2;
            data[idx++] = (byte)sessionID;
            data[idx++] = (byte)queryID;
            if (isSupportSymbolInHeadline)
            {
                data[idx] = (byte)(isStemming ? 1 : 0);
                data[idx] = isSymbolInHeadline ? (byte)(data[idx] | (int)SearchFlags.Symbol) : data[idx];
                data[idx] = isCategoriesInHeadline ? (byte)(data[idx] | (int)SearchFlags.Categories) : data[idx];
                data[idx] = isKeywordInHeadline ? (byte)(data[idx++] | (int)SearchFlags.Keyword) : data[idx++];
            }
            else
                data[idx++] = (byte)(isStemming ? 1 : 0);

            data[idx++] = (byte)(isDynamic ? 1 : 0);
            data[idx++] = (byte)(searchDirection);
            BytePacker.pack4ByteNum(data, idx, (int)DateTime2Timet(startTime));
            idx += 4;
            BytePacker.pack4ByteNum(data, idx, (int)DateTime2Timet(endTime));
            idx += 4;
            int skipByte;
            packVarLengthString(queryText, idx, out skipByte);
            idx += queryText.Length + skipByte;
            BytePacker.pack2ByteNum(data, idx, totalRequest);
            idx += 2;
            // Without a reference news ID the last 36 bytes stay zero.
            if (newsID != null)
            {
                Buffer.BlockCopy(newsID, 0, data, idx, 32);
                idx += 32;
                BytePacker.pack4ByteNum(data, idx, (int)DateTime2Timet(displayTime));
            }
        }

        public override int getMessageType()
        {
            return TQNewsMsgType.TQ_QUERY_REQUEST;
        }
    }
}
