/*
 * Parses a pushed headline notice at construction and keeps the result as one TQHeadline. The
 * fixed fields follow the client ID at fixed offsets: session and query bytes, a 32-byte news ID,
 * the flag, and the story and display times. The source and headline strings come after them, each
 * with a variable-length prefix. ClientID, SessionID, QueryID and Flag read the raw buffer again
 * on each call.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.API.ThaiNews {
    /// <summary>
    /// Description of TQHeadlineNotice.
    /// </summary>
    public sealed class TQHeadlineNotice : TQNewsMessageBase {
        private const int SESSIONID_OFFSET  = 3;
        private const int QUERYID_OFFSET    = 4;
        private const int NEWSID_OFFSET     = 5;
		/// <summary>
		/// The offsets chain from the news ID: flag at 37, story time at 38, display time at 42 and
		/// the source string at 46.
		/// </summary>
		private const int FLAG_OFFSET		= NEWSID_OFFSET + 32;
        private const int STORYTIME_OFFSET  = FLAG_OFFSET + 1;
        private const int DISPLAYTIME_OFFSET = STORYTIME_OFFSET + 4;
		private const int SOURCE_OFFSET     = DISPLAYTIME_OFFSET + 4;

        private TQHeadline tqHeadline;

        public TQHeadlineNotice(byte[] data) : base(data) {
            init();
        }

        private void init() {
            int length;

            byte[] newsID = new byte[32];
            System.Buffer.BlockCopy(data, NEWSID_OFFSET, newsID, 0, 32);

            int flag = data[FLAG_OFFSET];
            int storyTime = BytePacker.unpack4ByteNum(data, STORYTIME_OFFSET);
            int displayTime = BytePacker.unpack4ByteNum(data, DISPLAYTIME_OFFSET);
            string source = unpackVarLengthString(SOURCE_OFFSET, out length);
            // The headline starts after the source's prefix and characters; for example, a
            // one-byte prefix and a 5-character source put it at 46 + 1 + 5 = 52.
            int hlOffset = SOURCE_OFFSET + length + source.Length;
            string headline = unpackVarLengthString(hlOffset, out length);

            tqHeadline = new TQHeadline(newsID, flag, storyTime, displayTime, source, headline);
        }

        public override int getMessageType() {
			return MSG_HEADLINE_NOTICE;
        }

        public int ClientID {
            get {
                return BytePacker.unpack2ByteNum(data, MSG_DATA_OFFSET);
            }
        }

        public int SessionID {
            get {
                return data[SESSIONID_OFFSET];
            }
        }

        public int QueryID {
            get {
                return data[QUERYID_OFFSET];
            }
        }

        public TQHeadline Headline {
            get { return tqHeadline; }
        }
		public int Flag {
			get {
			    return data[FLAG_OFFSET];
			}
		}
    }
}
