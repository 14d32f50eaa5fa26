/*
 * Parses an open-service response when the object is built. It reads a 2-byte client id at offset
 * 1, an error byte at 3, and then three variable-length strings in a fixed order: download URL,
 * query list and category list. Two more strings, the adapter info and the web keyword, are each
 * read only if bytes remain, so a message that ends earlier leaves them null.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class TQOpenServiceResp : TQNewsMessageBase
    {
        private string _downloadURL;
        private string _queryList;
        private string _categoryList;
        private string _jaccAdapterInfo;
        private string _strOpenWebKeyword;
        /// <summary>
        /// Both start at -1, but doParse overwrites them from the buffer during construction.
        /// </summary>
        private int _clientID = -1;
        private int _errorCode = -1;

        internal TQOpenServiceResp(byte[] buffer) : base(buffer)
        {
            doParse();
        }

        private void doParse()
        {
            // Offset 0 is skipped; parsing begins with the client id.
            int off = 1;
            _clientID = BytePacker.unpack2ByteNum(data, off);
            off += 2;
            _errorCode = data[off];
            off++;

            int skipByte;
            _downloadURL = unpackVarLengthString(off, out skipByte);
            off += skipByte + _downloadURL.Length;
            _queryList = unpackVarLengthString(off, out skipByte);
            off += skipByte + _queryList.Length;
            _categoryList = unpackVarLengthString(off, out skipByte);
            off += skipByte + _categoryList.Length;
            // If the buffer ends right after the category list, off equals data.Length, so both
            // optional strings stay null.
            if (off < data.Length)
            {
                _jaccAdapterInfo = unpackVarLengthString(off, out skipByte);
                off += skipByte + _jaccAdapterInfo.Length;
            }
            // Read only if bytes still remain after the adapter info.
            if(off < data.Length)
            {
                _strOpenWebKeyword = unpackVarLengthString(off, out skipByte);
                off += skipByte + _strOpenWebKeyword.Length;
            }
        }

        /// <summary>
        /// Client id.
        /// </summary>
        public int ClientID
        {
            get { return _clientID; }
            private set { BytePacker.pack2ByteNum(data, 1, value); }
        }

        /// <summary>
        /// Error code.
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; }
            private set { _errorCode = data[3]; }
        }

        /// <summary>
        /// Download URL.
        /// </summary>
        public string DownloadURL
        {
            get { return _downloadURL; }
        }

        /// <summary>
        /// Query user has authorized to query.
        /// </summary>
        public string QueryList
        {
            get { return _queryList; }
        }

        /// <summary>
        /// Category user has authorized to query.
        /// </summary>
        public string CategoryList
        {
            get { return _categoryList; }
        }

        /// <summary>
        /// JACC Adapter Information.
        /// </summary>
        public string JACCAdapterInfo
        {
            get { return _jaccAdapterInfo; }
        }

        /// <summary>
        /// The keyword to show iFF application page instead of news story in case of OpenWeb promotion message.
        /// </summary>
        public string OpenWebKeyword
        {
            get { return _strOpenWebKeyword; }
        }
        public override int getMessageType()
        {
            return TQNewsMsgType.TQ_OPEN_SERVICE_RETURN;
        }
    }
}
