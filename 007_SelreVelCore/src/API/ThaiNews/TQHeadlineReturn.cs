/*
 * Parses a headline return, the reply to a query, into a list of TQHeadline objects at
 * construction. After the client ID come the session, query and error bytes, a two-byte estimated
 * total at offset 6 and a flag byte at offset 8. A variable-length headline count follows at
 * offset 9, then the packed headlines. The getters other than Headlines read the raw buffer on
 * each call.
 */
using System.Collections.Generic;
using SelreVel.Core.Util;

namespace SelreVel.Core.API.ThaiNews {
    public sealed class TQHeadlineReturn : TQNewsMessageBase {
        private const int SESSIONID_OFFSET      = 3;
        private const int QUERYID_OFFSET        = 4;
        private const int ERROR_OFFSET          = 5;
		private const int ESTTOTAL_OFFSET		= ERROR_OFFSET + 1;
		private const int FLAG_OFFSET			= ESTTOTAL_OFFSET + 2;
		private const int COUNT_OFFSET			= FLAG_OFFSET + 1;

        private List<TQHeadline> headlineList;

        public TQHeadlineReturn(byte[] data) : base(data) {
            init();
        }

        private void init() {
            headlineList = new List<TQHeadline>();
            // A buffer shorter than 10 bytes has no count byte at offset 9, so the list stays
            // empty and nothing past the end is read.
            if (data.Length < 10) // no count
            {
                return;
            }

            // The one flag byte belongs to the whole reply and is copied into every headline in
            // it.
            int flag = data[FLAG_OFFSET];
            int count = 0;
            // Here len receives the decoded headline count and count receives the size of its
            // prefix in bytes, so the first headline starts right after that prefix.
            int len = unpackVarLength(COUNT_OFFSET, out count);
            int offset = COUNT_OFFSET + count;

            for (int i = 0; i < len; i++) {
                // Each entry holds 32 ID bytes, two four-byte times and two prefixed strings;
                // unlike the notice layout, it has no flag of its own.
                byte[]  newsID      = new byte[32];
                System.Buffer.BlockCopy(this.data, offset, newsID, 0, 32);
				offset += 32;
				int storyTime = BytePacker.unpack4ByteNum(data, offset);
                offset += 4;
				int displayTime = BytePacker.unpack4ByteNum(data, offset);
				offset += 4;
				int length;
				string source = unpackVarLengthString(offset, out length);
                offset += length + source.Length;
				string headline = unpackVarLengthString(offset, out length);
                offset += length + headline.Length;

                TQHeadline tqHeadline = new TQHeadline(newsID, flag, storyTime, displayTime, source, headline);
                headlineList.Add(tqHeadline);
            }
        }

        public override int getMessageType() {
            return MSG_HEADLINE_RETURN;
        }
        public List<TQHeadline> Headlines {
            get {
                return headlineList;
            }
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

        public int ErrorCode {
            get {
                return data[ERROR_OFFSET];
            }
        }

		public int Flag {
			get {
				return data[FLAG_OFFSET];
			}
		}
		public int EstimatedTotal {
			get {
				return BytePacker.unpack2ByteNum(data, ESTTOTAL_OFFSET);
			}
		}
    }
}
