/*
 * Holds one headline parsed from a headline notice or headline return: a 32-byte news ID, a flag
 * byte, two times in seconds since 1970, a source and the headline text. The internal constructor
 * sets the values once, and after that they are only read.
 */
using System;

namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQHeadline.
    /// </summary>
    public sealed class TQHeadline {
        byte[] newsID;
        int flag;
        int storyTime;
        int displayTime;
        string source;
        string headline;

        internal TQHeadline(byte[] newsID, int flag, int storyTime, int displayTime, String source, String headline) {
            this.newsID = newsID;
            this.flag = flag;
            this.storyTime = storyTime;
            this.displayTime = displayTime;
            this.source = source;
            this.headline = headline;
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that writes into it changes this headline's
        /// ID.
        /// </summary>
        public byte[] NewsID {
            get { return newsID; }
        }

        public int Flag {
            get { return flag; }
        }

        public int StoryTime {
            get { return storyTime; }
        }

        public int DisplayTime {
            get { return displayTime; }
        }

        public string Source {
            get { return source; }
        }

        public string Headline {
            get { return headline; }
        }

        /// <summary>
        /// Only DisplayTime is shown; for example, a value of 0 prints 1970-01-01 00:00:00, then
        /// the source and the headline, separated by spaces.
        /// </summary>
        public override string ToString() {
            return TQNewsMessageBase.Timet2DateTime((uint)DisplayTime).ToString("yyyy-MM-dd HH:mm:ss")
                + " " + Source + " " + Headline;
        }
    }
}
