/*
 * Rebuilds a macro reply that arrives as several QMacroResp messages. The first message gives only
 * the total uncompressed length. Each later message appends bytes to a 16000-byte buffer, and at
 * the end of each segment the buffer is uncompressed or trimmed and stored. IsFinished becomes
 * true when the stored lengths add up to the announced total, and then GetOptList or
 * GetSymbolList, chosen by isOptList, parses the stored segments.
 */
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.Util;
using Compression = AM.SelreVel.Core.Util.Compression;
using System;
using System.Collections.Generic;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Loads a QMacro 
    /// May get a large macro in pieces
    /// Optionally uncompresses it
    /// </summary>
    class QMacroBuilder
    {
        /// <summary>
        /// addSegmentBytes keeps the fill strictly below this, so a segment holds at most 15999
        /// bytes.
        /// </summary>
        private const int MAX_SEGMENT_SIZE = 16000;      // only about 16K per set at most

        private static char[] separators = { ',', ' ' };

        private bool firstMsg;
        private int cumulativeLength;
        /// <summary>
        /// Announced by the first message. If it is 0, IsFinished is true at once and the next
        /// message throws.
        /// </summary>
        private int finalLength;
        private bool isOptList;

        private byte[] segment;
        private int segmentIndex;
        private List<byte[]> finishedSegments;

        internal QMacroBuilder(bool isOptList)
        {
            firstMsg = true;
            this.isOptList = isOptList;
            finishedSegments = new List<byte[]>();
            resetSegment();
        }

        private void resetSegment()
        {
            segment = new byte[MAX_SEGMENT_SIZE];
            segmentIndex = 0;
        }

        //
        // add partial responses until the first msg 
        // is unpacked and we also have all the additional chunks
        //
        internal bool AddData(QMacroResp msg)
        {
            // The first message supplies only the length; its segment data is not read.
            if (firstMsg)
            {
                finalLength = msg.DataLength; // uncompressed
                firstMsg = false;
                return false;
            }
            if (IsFinished)
            {
                throw new ArgException("Adding to already finished message");
            }

            addSegmentBytes(msg.PartialSegment);
            if (msg.EndOfSegment)
            {
                updateFinishedSegments(msg.Compressed, segmentIndex);
            }
            return IsFinished;
        }

        private void addSegmentBytes(byte[] partialSegment)
        {
            // For example, at index 15000 a 999-byte piece fits and reaches 15999, while a
            // 1000-byte piece would reach 16000 and throws.
            if (!(segmentIndex + partialSegment.Length < MAX_SEGMENT_SIZE))
            {
                throw new ArgException("QMacro response data overflow");
            }

            Array.Copy(partialSegment, 0, segment, segmentIndex, partialSegment.Length);
            segmentIndex += partialSegment.Length;
        }

        /// <summary>
        /// Compressed data is handed whole to Compression. Uncompressed data is copied up to
        /// segmentLen, which drops the unused tail of the 16000-byte buffer.
        /// </summary>
        private byte[] uncompress(byte[] segment, bool compressed, int segmentLen)
        {
            if (compressed)
            {
                try
                {
                    Compression compress = new Compression();
                    return compress.uncompressedData(segment);
                }
                catch (Exception e)
                {
                    throw new ArgException("Oops " + e);
                }
            }

            byte[] retVal = new byte[segmentLen];	// make sure copyArray doesn't get out of bounds
            for (int i = 0; i < segmentLen; i++)
            {
                retVal[i] = segment[i];
            }
            return retVal;

        }

        private void updateFinishedSegments(bool compressed, int segmentLen)
        {
            byte[] b = uncompress(segment, compressed, segmentLen);
            finishedSegments.Add(b);
            // Counts bytes after uncompressing, which matches finalLength being the uncompressed
            // size.
            cumulativeLength += b.Length;
            resetSegment();
        }

        internal bool IsFinished
        {
            get
            {
                return (cumulativeLength == finalLength);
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
        /// Returns null unless this builder is for an option list and all segments have arrived.
        /// </summary>
        internal List<QMacroOptList> GetOptList()
        {
            if (!IsOptList || !IsFinished)
            {
                return null;
            }

            List<QMacroOptList> result = new List<QMacroOptList>();

            foreach (byte[] b in finishedSegments)
            {
                int startIndex = 0;
                while (true)
                {
                    // Records are read from each segment with startIndex counting up by one,
                    // stopping at the first record whose Inum is 0.
                    QMacroOptList optList = new QMacroOptList(b, startIndex);
                    if (optList.Inum == 0)//New server tells the end by sending inum=0.
                        break;
                    result.Add(optList);
                    startIndex += 1;
                }
            }

            return result;
        }

        internal List<string> GetSymbolList()
        {
            if (IsOptList || !IsFinished)
            {
                return null;
            }

            List<string> result = new List<string>();
            foreach (byte[] b in finishedSegments)
            {
                // Each segment is unpacked as one string from offset 0 and split on commas and
                // spaces. Adjacent separators give empty strings, which are kept in the result.
                string symbols = BytePacker.unpackString(b, 0);
                if (symbols != null)
                {

                    string[] syms = symbols.Split(separators);
                    foreach (string s in syms)
                    {
                        result.Add(s);
                    }
                }
            }
            return result;
        }
    }
}
