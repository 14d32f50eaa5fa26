/*
 * Parses a story response at construction. The fixed fields follow the client ID: session, query
 * and error bytes, then a four-byte display time. The variable part comes next in this order:
 * source, headline, headline highlights, story text, story highlights and an optional fixed-font
 * byte. Each highlight list is a variable-length count followed by four bytes per entry: a
 * two-byte position, then a two-byte length.
 */
using System.Collections.Generic;
using SelreVel.Core.Util;
namespace SelreVel.Core.API.ThaiNews {
    public sealed class TQStoryResp : TQNewsMessageBase {
		/// <summary>
		/// These come to session 3, query 4, error 5, display time 6 and source 10.
		/// </summary>
		private const int SESSIONID_OFFSET  = MSG_DATA_OFFSET + CLIENT_ID_LEN;
		private const int QUERYID_OFFSET    = SESSIONID_OFFSET + 1;
		private const int ERROR_OFFSET      = QUERYID_OFFSET + 1;
        private const int DISPLAYTIME_OFFSET = ERROR_OFFSET + 1;
		private const int SOURCE_OFFSET     = DISPLAYTIME_OFFSET + 4;

        private string source;
        private string headline;
		private string story;
		private List<TQHilite> hiliteHeadlineList;
        private List<TQHilite> hiliteStoryList;

        private bool isFixedFont;

        public TQStoryResp(byte[] data) : base(data) {
            init();
        }

        private void init() {
            hiliteHeadlineList = new List<TQHilite>();
            hiliteStoryList = new List<TQHilite>();
            // A buffer of 10 bytes or fewer holds only the fixed fields, so the highlight lists
            // stay empty and the strings stay null.
            if (data.Length <= SOURCE_OFFSET) {
                return;
            }
            int offset = SOURCE_OFFSET;
            int length;

            this.source = unpackVarLengthString(offset, out length);
            offset += this.source.Length + length;

            this.headline = unpackVarLengthString(offset, out length);
            offset += this.headline.Length + length;

            int lenLen = 0;
            // num is the highlight count and lenLen the size of its prefix; for example, a count
            // of 2 means the next 8 bytes hold two position and length pairs, and the story's
            // prefix starts right after them.
            int num = unpackVarLength(offset, out lenLen);
            offset += lenLen;
            for (int i = 0; i < num; i++) {
                int position = BytePacker.unpack2ByteNum(data, offset);
                offset += 2;
                length = BytePacker.unpack2ByteNum(data, offset);
                offset += 2;
                TQHilite hilite = new TQHilite(position, length);
                hiliteHeadlineList.Add(hilite);
            }
            this.story = unpackVarLengthString(offset, out length);
            offset += this.story.Length + length;

            lenLen = 0;
            num = unpackVarLength(offset, out lenLen);
            offset += lenLen;
            for (int i = 0; i < num; i++) {
                int position = BytePacker.unpack2ByteNum(data, offset);
                offset += 2;
                length = BytePacker.unpack2ByteNum(data, offset);
                offset += 2;
                TQHilite hilite = new TQHilite(position, length);
                hiliteStoryList.Add(hilite);
            }
            // The font byte is optional: if the buffer ends here, isFixedFont keeps its default of
            // false, and any value other than 1 also means false.
            if (data.Length > offset) {
                if (data[offset] == 1) {
                    this.isFixedFont = true;
                } else {
                    this.isFixedFont = false;
                }
            }
        }

        public override int getMessageType() {
			return MSG_STORY_RESPONSE;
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

        public string Source {
            get { return source; }
        }

        public string Headline
        {
            get { return headline; }
        }

        public string Story
        {
            get { return story; }
        }

        public List<TQHilite> HilitesHeadline {
            get { return hiliteHeadlineList; }
        }

        public List<TQHilite> HilitesStory {
            get { return hiliteStoryList; }
        }

        /// <summary>
        /// Read from the buffer on each call, so it is available even when the variable part was
        /// skipped.
        /// </summary>
        public int DisplayTime {
            get {
                return BytePacker.unpack4ByteNum(data, DISPLAYTIME_OFFSET);
            }
        }

        public bool IsUseFixedFont {
            get { return isFixedFont; }
        }
    }
}
