using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQNewsMessageBase.
    /// </summary>
    public abstract class TQNewsMessageBase {
        // Message Types
        public const byte MSG_OPENSERVICE_REQUEST       = 1;
        public const byte MSG_OPENSERVICE_RESPONSE      = 2;
        public const byte MSG_CLOSESERVICE_REQUEST      = 3;
        public const byte MSG_CLOSESERVICE_RESPONSE     = 4;
        public const byte MSG_QUERY_CANCEL              = 5;
        public const byte MSG_QUERY_REQUEST             = 6;
        public const byte MSG_HEADLINE_RETURN           = 7;
        public const byte MSG_HEADLINE_NOTICE           = 8;
		public const byte MSG_STORY_REQUEST             = 9;
		public const byte MSG_STORY_RESPONSE            = 10;
        /// <summary>The one request with no reply type: it cancels the headline updates of a query.</summary>
        public const byte REQUEST_HEADLINE_UPDATE       = MSG_QUERY_CANCEL;

        /// <summary>The message types as the core's Thai news paths name them.</summary>
        public enum MessageIds
        {
            OPEN_SERVICE_RQST = MSG_OPENSERVICE_REQUEST,
            OPEN_SERVICE_RESP = MSG_OPENSERVICE_RESPONSE,
            CLOSE_SERVICE_RQST = MSG_CLOSESERVICE_REQUEST,
            CLOSE_SERVICE_RESP = MSG_CLOSESERVICE_RESPONSE,
            /// <summary>A story comes in packets; the last one carries the signal bit.</summary>
            HEADER_STORY_EOF_RESP = MSG_STORY_RESPONSE
        }
        // Fields
        protected const int MSG_TYPE_OFFSET     = 0;
        protected const int MSG_TYPE_LEN        = 1;
        protected const int MSG_DATA_OFFSET     = MSG_TYPE_OFFSET + MSG_TYPE_LEN;
        protected const int CLIENT_ID_LEN       = 2;

        protected byte[]  data;

        public abstract int getMessageType();

        internal TQNewsMessageBase() {
            data = null;
        }

        /// <summary>
        /// Called in new Message situation
        /// </summary>
        protected TQNewsMessageBase(byte type, int len) {
            data = new byte[len];
            data[MSG_TYPE_OFFSET] = type;
        }

        /// <summary>
        /// Called in receive message situation
        /// </summary>
        protected TQNewsMessageBase(byte[] data) {
            this.data = data;
        }

        protected int getVarLengthSize(int value) {
            if (value < 0 || value > 2097151) { // 0x1FFFFF
                return -1;
            }
            if (value < 128) { // 0x80
                return 1;
            }
            if (value < 16384) { // 0x4000
                return 2;
            }
            return 3;
        }

        protected void packVarLength(int offset, int value, out int length) {
            length = 0;
            if (value < 0 || value > 2097151) { // 0x1FFFFF
                return;
            }
            if (value < 128) { // 0x80
                data[offset] = (byte)value;
                length = 1;
                return;
            }
            if (value < 16384) { // 0x4000
                data[offset++] = (byte)(0x80 | (value >> 8));
                data[offset] = (byte)(value);
                length = 2;
                return;
            }
            data[offset++] = (byte)(0xC0 | (value >> 16));
            data[offset++] = (byte)(value >> 8);
            data[offset] = (byte)(value);
            length = 3;
            return;
        }

        protected int unpackVarLength(int offset, out int length) {
            if ((data[offset] & 0x80) == 0) {
                length = 1;
                return (data[offset] & 0x7F);
            }
            if ((data[offset] & 0xC0) == 0x80) {
                length = 2;
                return (((data[offset] & 0x3F) << 8) | data[offset + 1]);
            }
            length = 3;
            return (((data[offset] & 0x3F) << 16) | (data[offset + 1] << 8) | (data[offset + 2]));
        }

        protected void packVarLengthString(string value, int offset, out int length) {
            packVarLength(offset, value.Length, out length);
            for (int i = 0; i < value.Length; i++) {
                this.data[offset + length + i] = (byte)value[i];
            }
        }

        protected string unpackVarLengthString(int offset, out int length) {
            int len = unpackVarLength(offset, out length);
            char[] buf = new char[len];
            Array.Copy(this.data, offset + length, buf, 0, len);
            return new string(buf);
        }

        protected byte MsgType {
            set {
                data[MSG_TYPE_OFFSET] = value;
            }
        }

        public byte[] Data
        {
            get { return data; }
        }

        public static TQNewsMessageBase factory(byte[] data, bool x) { return factory(data); }
        public static TQNewsMessageBase factory(byte[] data) {
            int type = (int)data[MSG_TYPE_OFFSET];
            switch (type) {
                case MSG_OPENSERVICE_REQUEST:
                    return new TQOpenServiceRqst(data);
                case MSG_OPENSERVICE_RESPONSE:
                    return new TQOpenServiceResp(data);
                case MSG_CLOSESERVICE_REQUEST:
                    return new TQCloseServiceRqst(data);
                case MSG_CLOSESERVICE_RESPONSE:
                    return new TQCloseServiceResp(data);
                case MSG_QUERY_CANCEL:
                    return new TQQueryCancelRqst(data);
                case MSG_QUERY_REQUEST:
                    return new TQQueryRqst(data);
                case MSG_HEADLINE_RETURN:
                    return new TQHeadlineReturn(data);
                case MSG_HEADLINE_NOTICE:
                    return new TQHeadlineNotice(data);
                case MSG_STORY_REQUEST:
                    return new TQStoryRqst(data);
                case MSG_STORY_RESPONSE:
                    return new TQStoryResp(data);
            }
            return null;
        }

        private static readonly DateTime baseTime = new DateTime(1970, 1, 1);

        public static DateTime Timet2DateTime(uint timet) {
            return baseTime.AddSeconds((double)timet);
        }

        protected uint DateTime2Timet(DateTime time) {
            if (time != baseTime) {
                return Convert.ToUInt32((time - baseTime).TotalSeconds);
            }
            return 0;
        }
    }
}
