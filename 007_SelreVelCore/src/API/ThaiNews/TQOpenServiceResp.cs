/*
 * Parses an open-service response once, at construction, and caches its fields. After the type
 * byte come the two-byte client ID, one error byte, and then two length-prefixed strings read in
 * order: the download URL and the query list.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQOpenServiceResp.
    /// </summary>
    public sealed class TQOpenServiceResp : TQNewsMessageBase {
        string _downloadURL;
        string _queryList;

        /// <summary>
        /// The -1 defaults last only until doParse runs in the constructor.
        /// </summary>
        int _clientID = -1;
        int _errorCode = -1;

        internal TQOpenServiceResp(byte[] buffer) : base(buffer)
        {
            doParse();

        }
        private void doParse() {
            int offset = MSG_DATA_OFFSET;
            _clientID = BytePacker.unpack2ByteNum(data, offset);
            offset += CLIENT_ID_LEN;
            _errorCode = data[offset];
            offset++;
            int length;
            // A string ends at its start plus its prefix size plus its character count, and that
            // is where the next string starts.
            _downloadURL = unpackVarLengthString(offset, out length);
            offset += length + _downloadURL.Length;
            _queryList = unpackVarLengthString(offset, out length);
            offset += length + _queryList.Length;

        }

        public int ClientID {
            get { return _clientID; }
            private set { BytePacker.pack2ByteNum(data, MSG_DATA_OFFSET, value);}
        }

        public int ErrorCode {
            get { return _errorCode; }
            private set { _errorCode = data[3];}
        }

        public string DownloadURL {
            get { return _downloadURL; }
        }

        public string QueryList {
            get { return _queryList; }
        }

        public override int getMessageType() {
            return MSG_OPENSERVICE_RESPONSE;
        }
    }
}
