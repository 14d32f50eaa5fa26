/*
 * Builds a query request in one of two layouts, or wraps a received one. Both constructors write
 * the same fields in the same order: client ID, session and query bytes, stemming and dynamic
 * flags, search direction, start and end times in seconds since 1970, the prefixed query text and
 * a two-byte total. The second form then appends a 32-byte news ID and its display time.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQQueryRqst.
    /// </summary>
    public sealed class TQQueryRqst : TQNewsMessageBase {
        public TQQueryRqst(byte[] data) : base(data) {
        }

        public TQQueryRqst(int clientID, int sessionID, int queryID,
                           bool isStemming, bool isDynamic, int searchDirection,
                           DateTime startTime, DateTime endTime, string queryText,
                           int totalRqst) {
            // The size fits any text length because getVarLengthSize gives the prefix size; for
            // example, "abc" gives 8 + 3 + 1 + 4 + 4 + 2 = 22 bytes, with the text prefix at
            // offset 16 and the total at offsets 20 and 21.
            int msglen = 1 + 2 + 1 + 1 + 1 + 1 + 1 + queryText.Length + getVarLengthSize(queryText.Length) + 4 + 4 + 2;
            data = new Byte[msglen];
            // This constructor runs the parameterless base constructor, so the type byte has to be
            // set here on the new buffer.
            MsgType = (byte)MSG_QUERY_REQUEST;
            int offset = MSG_DATA_OFFSET;
            BytePacker.pack2ByteNum(data, offset, clientID);
            offset += CLIENT_ID_LEN;
            data[offset++] = (byte)sessionID;
            data[offset++] = (byte)queryID;
            data[offset++] = (byte)(isStemming ? 0x01 : 0x00);
            data[offset++] = (byte)(isDynamic ? 0x01 : 0x00);
            data[offset++] = (byte)searchDirection;
            BytePacker.pack4ByteNum(data, offset, DateTime2Timet(startTime));
            offset += 4;
            BytePacker.pack4ByteNum(data, offset, DateTime2Timet(endTime));
            offset += 4;
            int length;
            packVarLengthString(queryText, offset, out length);
            offset += queryText.Length + length;
            BytePacker.pack2ByteNum(data, offset, totalRqst);
        }

        public TQQueryRqst(int clientID, int sessionID, int queryID,
            bool isStemming, bool isDynamic, int searchDirection,
            DateTime startTime, DateTime endTime, string queryText, int totalRequest,
            byte[] newsID, DateTime displayTime)
            : base(MSG_QUERY_REQUEST, 1 + 2 + 1 + 1 + 1 + 1 + 1 + 4 + 4 + 2 + 5 + 32 + queryText.Length + 1) {
            int offset = MSG_DATA_OFFSET;
            BytePacker.pack2ByteNum(data, offset, clientID);
            offset += CLIENT_ID_LEN;
            data[offset++] = (byte)sessionID;
            data[offset++] = (byte)queryID;
            data[offset++] = (byte)(isStemming ? 0x01 : 0x00);
            data[offset++] = (byte)(isDynamic ? 0x01 : 0x00);
            data[offset++] = (byte)searchDirection;
            BytePacker.pack4ByteNum(data, offset, DateTime2Timet(startTime));
            offset += 4;
            BytePacker.pack4ByteNum(data, offset, DateTime2Timet(endTime));
            offset += 4;
            int length;
            packVarLengthString(queryText, offset, out length);
            offset += queryText.Length + length;
            BytePacker.pack2ByteNum(data, offset, totalRequest);
            offset += 2;
            // With a null newsID, the trailing bytes stay zero; otherwise newsID must hold at
            // least 32 bytes or BlockCopy throws.
            if (newsID != null) {
                System.Buffer.BlockCopy(newsID, 0, data, offset, 32);
                offset += 32;
                BytePacker.pack4ByteNum(data, offset, DateTime2Timet(displayTime));
            }
        }

        public override int getMessageType() {
            return (int)MSG_QUERY_REQUEST;
        }
    }
}
