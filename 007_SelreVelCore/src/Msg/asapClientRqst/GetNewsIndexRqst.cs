/*
 * Builds a news index request. Its body holds a 2-byte category, a 2-byte language, a 1-byte query
 * mode and, optionally, a query string starting at QUERY_OFFSET. The two constructors differ only
 * in message size. Without a query the message ends at QUERY_OFFSET, and the Query getter then
 * returns an empty string instead of reading past the end.
 */
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents the client request: GET_NEWS_INDEX_RQST.  The
    /// server will respond with a news index that is appropriate for the
    /// specified category, language, and query string/mode.
    /// </summary>
    internal class GetNewsIndexRqst : BaseNewsRqst {

        private const int CATEGORY_OFFSET = full_network_header_len;
        private const int CATEGORY_LEN = 2; // in bytes
        private const int LANGUAGE_OFFSET = CATEGORY_OFFSET + CATEGORY_LEN;
        private const int LANGUAGE_LEN = 2; // in bytes
        private const int QUERY_MODE_OFFSET = LANGUAGE_OFFSET + LANGUAGE_LEN;
        private const int QUERY_MODE_LEN = 1; // in bytes
        private const int QUERY_OFFSET = QUERY_MODE_OFFSET + QUERY_MODE_LEN;



        internal GetNewsIndexRqst( byte[] msg ) : base( msg ) {
        }


        internal GetNewsIndexRqst( int category, int language, int query_mode,
                              API.News.NewsMessageHandler newsMessageHandler )
            : base( QUERY_OFFSET, MT_NEWS_GET_NEWS_INDEX_REQUEST, newsMessageHandler ) {

            Category = category;
            Language = language;
            QueryMode = query_mode;
        }

        /// <summary>
        /// Room is the query length plus one extra byte, matching the length later passed to
        /// writeString; for example "abc" makes the message QUERY_OFFSET + 4 bytes. A null query
        /// fails while this size is computed.
        /// </summary>
        internal GetNewsIndexRqst(int category, int language, int query_mode,
                              string query, API.News.NewsMessageHandler newsMessageHandler)
            : base(QUERY_OFFSET + query.Length + 1,
                    MT_NEWS_GET_NEWS_INDEX_REQUEST, newsMessageHandler) {

            Category = category;
            Language = language;
            QueryMode = query_mode;
            Query = query;
        }



        internal int   Category {
            get { return BytePacker.unpack2ByteNum(Bytes, CATEGORY_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, CATEGORY_OFFSET, value); }
        }

        internal int   Language {
            get { return BytePacker.unpack2ByteNum(Bytes, LANGUAGE_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, LANGUAGE_OFFSET, value); }
        }

        /// <summary>
        /// Held in a single byte, so only values 0 to 255 keep their meaning.
        /// </summary>
        internal int   QueryMode {
            get { return Bytes[QUERY_MODE_OFFSET]; }
            set { Bytes[QUERY_MODE_OFFSET] = (byte)value; }
        }

        internal string Query {
            get {
                    if (Bytes.Length > QUERY_OFFSET)
                        return BytePacker.unpackString(Bytes, QUERY_OFFSET);
                    else
                        return "";
                }
            set {
                    BytePacker.writeString(Bytes, value,
                                           QUERY_OFFSET, value.Length+1);
                }
        }


        /// <summary>
        /// Starts from base.ToString() and appends each field, so a request built without a query
        /// shows an empty Query.
        /// </summary>
        public override string ToDebugString() {
            return base.ToString() + ", Category: " + Category.ToString() +
                ", Language: " + Language.ToString() + ", QueryMode: " +
                QueryMode.ToString() + ", Query: " + Query;
        }
    }
}
