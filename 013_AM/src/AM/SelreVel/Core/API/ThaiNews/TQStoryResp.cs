/*
 * Parses a story response once, when the object is built. The fixed header holds a 2-byte client
 * id at 1, single bytes at 3, 4 and 5, and a 4-byte display time at 6. From offset 10 come the
 * source, the headline, a count of headline highlight pairs, the story text, a count of story
 * highlight pairs and a fixed-font byte. When the constructor flag is set and bytes remain,
 * symbol, categories and keywords follow. If the buffer is no longer than 10 bytes, nothing past
 * the header is parsed.
 */
using System.Collections.Generic;
using AM.SelreVel.Core.Util;
using AM.SelreVel.Core.API.Util;
using mellaRex;

namespace AM.SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// TQNews story response.
    /// </summary>
    public sealed class TQStoryResp : TQNewsMessageBase
    {
        private const int SESSIONID_OFFSET = 3;
        private const int QUERYID_OFFSET = 4;
        private const int ERROR_OFFSET = 5;
        private const int DISPLAYTIME_OFFSET = 6;
        private const int SOURCE_OFFSET = 10;
        private string source;
        private string headline;
        private string story;
        private List<TQHilite> hiliteHeadlineList;
        private List<TQHilite> hiliteStoryList;
        private bool isFixedFont;

        public string Symbol { get { return symbol; } }
        public string Categories { get { return categories; } }
        public string Keywords { get { return keywords; } }

        /// <summary>
        /// These start empty so they are not null when the flag is off or the buffer ends before
        /// them.
        /// </summary>
        private string symbol = string.Empty;
        private string categories = string.Empty;
        private string keywords = string.Empty;

        private bool _isSupportSymbolInHeadline = false;
        /// <summary>
        /// TQNews story response.
        /// </summary>
        /// <param name="data">A byte stream of TQNews story response.</param>
        public TQStoryResp(byte[] data, bool isSupportSymbolInHeadline = false) : base(data)
        {
            // Set this before init(), which reads it to decide whether to parse the trailing
            // strings.
            _isSupportSymbolInHeadline = isSupportSymbolInHeadline;
            init();
        }

        private void init()
        {
            // The lists are created before the length check so they are empty rather than null for
            // a short buffer.
            hiliteHeadlineList = new List<TQHilite>();
            hiliteStoryList = new List<TQHilite>();

            if (data.Length > SOURCE_OFFSET)
            {
                int idx = SOURCE_OFFSET;

                int skipByte;
                source = unpackVarLengthString(idx, out skipByte);
                idx += source.Length + skipByte;

                headline = unpackVarLengthString(idx, out skipByte);
                idx += headline.Length + skipByte;

                int vsize = 0;
                // num is taken from the message, so the loop below can stop before reaching it.
                int num = unpackVarLength(idx, out vsize);
                idx += vsize;

                for (int i = 0; i < num; i++)
                {
                    // Each highlight is two 2-byte numbers (4 bytes). If fewer remain, the loop
                    // stops with idx at the end of the last complete pair.
                    if (idx + 4 > data.Length)
                        break;

                    int pos = BytePacker.unpack2ByteNum(data, idx);
                    idx += 2;

                    // skipByte is reused here to hold the highlight's second number, which is
                    // passed to TQHilite along with pos.
                    skipByte = BytePacker.unpack2ByteNum(data, idx);
                    idx += 2;

                    TQHilite hilite = new TQHilite(pos, skipByte);
                    hiliteHeadlineList.Add(hilite);
                }

                // The story text starts right after the last headline highlight pair that was
                // read.
                story = unpackVarLengthString(idx, out skipByte);
                idx += story.Length + skipByte;

                vsize = 0;
                num = unpackVarLength(idx, out vsize);
                idx += vsize;

                for (int i = 0; i < num; i++)
                {
                    if (idx + 4 > data.Length)
                        break;

                    int pos = BytePacker.unpack2ByteNum(data, idx);
                    idx += 2;

                    skipByte = BytePacker.unpack2ByteNum(data, idx);
                    idx += 2;

                    TQHilite hilite = new TQHilite(pos, skipByte);
                    hiliteStoryList.Add(hilite);
                }

                // Fixed font flag.
                if (idx < data.Length && data[idx] == 1)
                {
                    isFixedFont = true;
                }
                else
                {
                    isFixedFont = false;
                }

                // idx moves past the flag byte even when that byte is absent; idx then reaches or
                // exceeds data.Length, and the check below skips the trailing strings.
                idx += 1;

                // The trailing strings are parsed only when the flag is set and at least one byte
                // remains.
                if (_isSupportSymbolInHeadline && idx < data.Length)
                {
                    symbol = unpackVarLengthString(idx, out skipByte);
                    idx += symbol.Length + skipByte;
                    categories = unpackVarLengthString(idx, out skipByte);
                    idx += categories.Length + skipByte;
                    keywords = unpackVarLengthString(idx, out skipByte);
                    idx += keywords.Length + skipByte;
                }

            }
        }

        public override int getMessageType()
        {
            return TQNewsMsgType.TQ_STORY_RETURN;
        }

        /// <summary>
        /// Client id.
        /// </summary>
        public int ClientID
        {
            get
            {
                return BytePacker.unpack2ByteNum(data, 1);
            }
        }

        /// <summary>
        /// Session id.
        /// </summary>
        public int SessionID
        {
            get
            {
                return data[SESSIONID_OFFSET];
            }
        }

        /// <summary>
        /// Query id.
        /// </summary>
        public int QueryID
        {
            get
            {
                return data[QUERYID_OFFSET];
            }
        }

        /// <summary>
        /// Error code.
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return data[ERROR_OFFSET];
            }
        }

        /// <summary>
        /// Story source.
        /// </summary>
        public string Source
        {
            get
            {
                return source;
            }
        }

        /// <summary>
        /// Story headline.
        /// </summary>
        public string Headline
        {
            get
            {
                return headline;
            }
        }

        /// <summary>
        /// Story content.
        /// </summary>
        public string Story
        {
            get
            {
                return story;
            }
        }

        /// <summary>
        /// Hilite headline.
        /// </summary>
        public List<TQHilite> HilitesHeadline
        {
            get
            {
                return hiliteHeadlineList;
            }
        }

        /// <summary>
        /// Hilite words in the story.
        /// </summary>
        public List<TQHilite> HilitesStory
        {
            get
            {
                return hiliteStoryList;
            }
        }

        /// <summary>
        /// Display time.
        /// </summary>
        public int DisplayTime
        {
            get
            {
                // The display time is not parsed in init(); it is read from offset 6 on each call.
                return BytePacker.unpack4ByteNum(data, DISPLAYTIME_OFFSET);
            }
        }

        /// <summary>
        /// Is fixed font.
        /// </summary>
        public bool IsUseFixedFont
        {
            get
            {
                return isFixedFont;
            }
        }
    }
}
