/*
 * Lists the handles of deleted news stories and renders them for debugging.
 */
using System.Text;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Summary:
    /// long   Handle of deleted story (up to 200 per Notice)
    /// Repeated for each story from 0 to QData - 1.
    /// </summary>
    internal class NewsDeleteNotice : BaseServerNotice
    {
        internal NewsDeleteNotice(byte[] msg) : base(msg) { }

        private int[] deletedHandles;
        
        internal int[] DeletedStoryIDs
        {
            get
            {
                if (deletedHandles == null)
                {
                    int startHandle = 17; 
                    // QData is a single byte, so at most 255 handles are read.
                    int numberHandles = QData;

                    deletedHandles = new int[numberHandles];

                    // Reads handles at bytes 17, 21, 25 and so on. With QData 3 the offsets are
                    // 17, 21 and 25. The array is built once and cached.
                    for (int i = 0; i < numberHandles; i++)
                    {
                        deletedHandles[i] = BytePacker.unpack4ByteNum(Bytes, startHandle);
                        startHandle += 4; // int = four bytes.
                    }
                }
                return deletedHandles;
            }
        }



        public override string ToDebugString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (int handle in DeletedStoryIDs)
            {
                sb.Append(" " + handle.ToString());
            }

            // The handles follow base.ToString(), each preceded by a space.
            return base.ToString() + ", DeletedStoryIDs:" + sb.ToString();
        }
    }
}
