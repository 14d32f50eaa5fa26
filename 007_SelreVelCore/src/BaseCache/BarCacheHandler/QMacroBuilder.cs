using System.Collections.Generic;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.API.Util;
using System;
using SelreVel.Core.Util;
using SelreVel.Logging;
using System.Reflection;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Constructs either an option list or a symbol list from a series of QMacroResp
    /// messages received from the data service
    /// </summary>
    internal class QMacroBuilder
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each segment must fit in a fixed buffer of this many bytes.
        /// </summary>
        private const int MAX_SEGMENT_SIZE = 16000;
        /// <summary>
        /// Symbol lists may be separated by commas or spaces.
        /// </summary>
        private static readonly char[] separators = new char[] { ',', ' ' };

        private bool firstMsg;
        private int cumulativeLength;
        private int finalLength;
        private bool isOptList;

        private byte[] segment;
        private int segmentIndex;
        private List<Byte[]> finishedSegments;

        /// <summary>
        /// Construct a message either for an option list or a symbol list
        /// </summary>
        /// <param name="isOptList"> true if this is an option list, false if it is a symbol list</param>
        internal QMacroBuilder(bool isOptList)
        {
            firstMsg = true;
            this.isOptList = isOptList;
            finishedSegments = new List<Byte[]>();
            resetSegment();
        }

        private void resetSegment()
        {
            segment = new byte[MAX_SEGMENT_SIZE];
            segmentIndex = 0;
        }

        /// <summary>
        /// Update the QMacroData with {length, added message}
        /// Return false if all of the data has not arrived yet, but the data recieved is saved
        /// Return true if all of the QMacro data has arrived, and use it to construct instrument
        /// identifier headers.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        internal bool AddData(QMacroResp msg)
        {
            // The first message only announces the total uncompressed length. Its segment bytes
            // are not stored.
            if (firstMsg)
            {
                finalLength = msg.DataLength;
                firstMsg = false;
                return false;
            }

            if (IsFinished)
                throw new ArgException("Adding to already finished message");

            // QMacroData arrives in 'segments'.  Segments are built from whole instruments, and the
            // 'endOfSegment' flag indicates that we are now assembled a segment

            // A corrupt data stream could run past the end of the segment buffer, so addSegmentBytes
            // checks for an overflow and throws instead.
            addSegmentBytes(msg.PartialSegment);
            if (msg.EndOfSegment)
            {
                // cumulativeLength grows by uncompressed bytes, so IsFinished is measured against
                // the uncompressed total from the first message.
                updateFinishedSegments(msg.Compressed, segmentIndex);
            }
            return IsFinished;
        }

        /// <summary>
        /// Adds the next bytes to the Q Macro data stream.
        /// </summary>
        /// <param name="partialSegment">byte array from the message we just received</param>
        private void addSegmentBytes(byte[] partialSegment)
        {
            // Make sure out brand new array wont overwrite itself and cause a crash. The server
            // must have sent us more data than it was supposed to..

            if (segmentIndex + partialSegment.Length >= MAX_SEGMENT_SIZE)
            {
                throw new ArgException("QMacro response data overflow");
            }
            Array.Copy(partialSegment, 0, this.segment, segmentIndex, partialSegment.Length);
            segmentIndex += partialSegment.Length;
        }

        private byte[] uncompress(byte[] segment, bool compressed, int segmentLen)
        {

            byte[] uncompressedSegment;

            if (compressed)
            {
                try
                {
                    AGCompression compressor = new AGCompression();
                    // The whole fixed buffer is passed in here, not just the first segmentLen
                    // bytes.
                    uncompressedSegment = compressor.uncompressedData(segment);
                }
                catch (Exception e)
                {
                    throw new ArgException("Oops " + e);
                }
            }
            else
            {
                // Only the filled part of the 16000-byte buffer is copied.
                byte[] bytes = new byte[segmentLen];
                for (int i = 0; i < segmentLen; i++)
                {
                    bytes[i] = segment[i];
                }
                return bytes;
            }

            return uncompressedSegment;
        }

        private void updateFinishedSegments( bool compressed, int segmentLen )
        {

            byte[] uncompressedSegment = uncompress(this.segment, compressed, segmentLen);
            finishedSegments.Add(uncompressedSegment);
            cumulativeLength += uncompressedSegment.Length;

            // A fresh buffer per segment keeps each finished segment independent of the next one.
            resetSegment();

        }

        /// <summary>
        /// Return true if all of the data has been recieved and the data is complete
        /// </summary>
        internal bool IsFinished
        {
            get
            {
                // Completion requires an exact match. A total that overshoots is never reported as
                // finished.
                return (this.cumulativeLength==this.finalLength);
            }
        }

        internal bool IsOptList
        {
            get
            {
                return isOptList;
            }
        }

        /// <summary>
        /// Return list of QMacroOptLists -- must be an option list message
        /// </summary>
        /// <returns></returns>
        internal List<QMacroOptList> GetOptList()
        {
            if (!IsOptList || !IsFinished)
                return null;

            List<QMacroOptList> retArray = new List<QMacroOptList>();
            foreach (Byte[] finishedSegment in finishedSegments)
            {
                byte[] item = finishedSegment as Byte[];
                int start = 0;
                while (true)
                {
                    // Entries are read at successive start indexes, and an entry whose Inum is
                    // zero ends the segment.
                    QMacroOptList nList = new QMacroOptList(item, start);
                    if (nList.Inum == 0)
                        break;
                    retArray.Add(nList);
                    start++;
                }
            }
            return retArray;
        }

        /// <summary>
        /// Return list of strings -- must be a String List
        /// </summary>
        /// <returns></returns>
        internal List<String> GetSymbolList()
        {
            if (IsOptList || !IsFinished)
                return null;
            List<String> retArray = new List<String>();
            foreach (Byte[] finishedSegment in finishedSegments)
            {
                String packedSymbols = BytePacker.unpackString(finishedSegment as Byte[], 0);
                if (packedSymbols != null)
                {
                    // Adjacent separators produce empty strings, and those are added to the list
                    // as well.
                    foreach (string s in packedSymbols.Split(separators))
                    {
                        retArray.Add(s);
                    }
                }
            }
            return retArray;
        }

    }
}
