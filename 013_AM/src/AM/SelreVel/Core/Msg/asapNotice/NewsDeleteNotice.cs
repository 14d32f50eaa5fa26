/*
 * Reads the deleted story IDs carried by a news delete notice, decoding them on first use and
 * caching the array.
 */
using System.Text;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of NewsDeleteNotice.
    /// </summary>
    internal class NewsDeleteNotice:BaseServerNotice
    { 
        private int[] deletedHandles;
        
        //Constructs a NewsDeleteNotice.
        internal NewsDeleteNotice(byte[] msg):base(msg) {}
        
        // Returns the story id fields.
        internal int[] DeletedStoryIDs {
            get {
                if(this.deletedHandles == null) {
                    int offset = 17;
                    // QData gives the count, capped at the number of whole 4-byte entries after
                    // offset 17. For example, QData 5 in a 29-byte message yields (29-17)/4 = 3
                    // IDs.
                    int delCount = System.Math.Max(0, System.Math.Min(this.QData, (this.Bytes.Length - offset) / 4));
                    this.deletedHandles = new int[delCount];
                    for(int i = 0; i < delCount; i++) {
                        this.deletedHandles[i] = BytePacker.unpack4ByteNum(this.Bytes, offset);
                        offset += 4;
                    }
                }
                return this.deletedHandles;
            }
        }
        
        /// <summary>
        /// Appends each deleted ID to the base notice text.
        /// </summary>
        public override string ToDebugString() {
            StringBuilder tmp = new StringBuilder();
            foreach(int storyId in DeletedStoryIDs) {
                tmp.Append(" "+storyId.ToString());
            }
            return base.ToString() + ", DeletedStoryIDs:" + tmp.ToString();
        }
        
    }
}
