/*
 * Reassembles a news index that the server sends as a header response followed by compressed byte
 * segments. The first message gives the story count and compressed sizes and allocates the
 * buffers. Later segments fill an optional attribute buffer first and then the index buffer. Once
 * the index buffer is exactly full, StoryIDSet decompresses the data and pairs each four-byte
 * story ID with an attribute, taken per entry from the attribute list or, when only one list was
 * sent, shared from the header. Out-of-range or overflowing sizes throw ArgException.
 */
using System;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.API.News {
  /*
   * For each object created, there are multiple messages that need to be processed
   * and concatenated into one response.  
   */
  internal class IndexBuilder {
    /// <summary>
    /// Exclusive upper bound for each compressed buffer size and for the write offset.
    /// </summary>
    private const int MAX_INDEX_SET_SIZE = 16000;
    private bool firstMsg;
    private BaseClientSynchRqst rqst;
    private bool bothListsSent;
    private bool addToIndex;
    private int count;
    private int compressedIndexSize;
    private int compressedAttributeSize;
    private byte[] compressedIndexBytes;
    private byte[] compressedAttributeBytes;
    private char singleAttribute;
    /// <summary>
    /// Write offset into whichever buffer is filling; it returns to 0 when filling switches from
    /// attributes to the index.
    /// </summary>
    private int compressedIndex;
    private StoryIDWithAttribute[] cachedSet;

    internal IndexBuilder(BaseClientSynchRqst rqst) {
      firstMsg = true;
      this.rqst = rqst;
    }

    internal bool RequestMatches(BaseClientSynchRqst newRqst) {
      // Uses reference equality, so only replies to the very same request object match.
      return Object.ReferenceEquals(rqst, newRqst);
    }

    private bool IsFinished {
      // The attribute phase must be over and the index buffer filled exactly.
      get { return addToIndex && compressedIndex == compressedIndexSize; }
    }

    internal StoryIDWithAttribute[] StoryIDSet {
      get {
        if (!IsFinished) {
          return null;
        }
        if (cachedSet == null) {
          AGCompression agc = new AGCompression();
          byte[] uncompressedIndexBytes = agc.uncompressedData(compressedIndexBytes);
          byte[] uncomrpessedAttributeBytes = null;
          if (bothListsSent) {
            uncomrpessedAttributeBytes = agc.uncompressedData(compressedAttributeBytes);
          }
          // Each ID takes four bytes, so count 3 needs at least 12 decompressed index bytes and,
          // with both lists, 3 attribute bytes.
          if (uncompressedIndexBytes == null || count > uncompressedIndexBytes.Length / 4) {
            throw new ArgException("GetNewsIndexResp index data shorter than count");
          }
          if (bothListsSent && (uncomrpessedAttributeBytes == null || count > uncomrpessedAttributeBytes.Length)) {
            throw new ArgException("GetNewsIndexResp attribute data shorter than count");
          }
          // The result is cached, so decompression runs once per builder.
          cachedSet = new StoryIDWithAttribute[count];
          for (int i = 0; i < count; i++) {
            int storyID = BytePacker.unpack4ByteNum(uncompressedIndexBytes, i * 4);
            char attribute = singleAttribute;
            if (bothListsSent) {
              attribute = (char) uncomrpessedAttributeBytes[i];
            }
            StoryIDWithAttribute siwna = new StoryIDWithAttribute(storyID, attribute);
            cachedSet[i] = siwna;
          }
        }
        return cachedSet;
      }
    }

    internal bool AddNextMessage(GetNewsIndexResp resp) {
      // The header message carries no data and always returns false.
      if (firstMsg) {
        firstMsg = false;
        count = resp.Count;
        compressedIndexSize = resp.CompressedSize;
        // Example: a compressed size of 16000 or more, or a negative count or size, is rejected.
        if (count < 0 || compressedIndexSize < 0 || compressedIndexSize >= MAX_INDEX_SET_SIZE) {
          throw new ArgException("GetNewsIndexResp response size out of range");
        }
        compressedIndexBytes = new byte[compressedIndexSize];
        bothListsSent = resp.BothListsSent;
        // With both lists, segments go to the attribute buffer first; with one list, filling
        // starts on the index and every entry gets the header's Attribute.
        if (resp.BothListsSent) {
          compressedAttributeSize = resp.CompressedSize2;
          if (compressedAttributeSize < 0 || compressedAttributeSize >= MAX_INDEX_SET_SIZE) {
            throw new ArgException("GetNewsIndexResp response size out of range");
          }
          compressedAttributeBytes = new byte[compressedAttributeSize];
        }
        else {
          addToIndex = true;
          singleAttribute = resp.Attribute;
        }
        return false;
      }
      else {
        AddBytes(resp.CompressedDataSegment);
      }
      return IsFinished;
    }

    private void AddBytes(byte[] compressedData) {
      if (addToIndex) {
        // Rejects a segment that would reach the limit or run past the allocated buffer; for
        // example, a 100-byte buffer at offset 90 refuses a 20-byte segment.
        if (compressedIndex + compressedData.Length >= MAX_INDEX_SET_SIZE ||
            compressedData.Length > compressedIndexBytes.Length - compressedIndex) {
          throw new ArgException("GetNewsIndexResp response data overflow");
        }
        Array.Copy(compressedData, 0, compressedIndexBytes, compressedIndex, compressedData.Length);
        compressedIndex += compressedData.Length;
      }
      else {
        if (compressedIndex + compressedData.Length >= MAX_INDEX_SET_SIZE ||
            compressedData.Length > compressedAttributeBytes.Length - compressedIndex) {
          throw new ArgException("GetNewsIndexResp response data overflow");
        }
        Array.Copy(compressedData, 0, compressedAttributeBytes, compressedIndex, compressedData.Length);
        compressedIndex += compressedData.Length;
        // The switch to the index buffer happens once the attribute buffer is exactly full.
        if (compressedIndex == compressedAttributeSize) {
          addToIndex = true;
          compressedIndex = 0;
        }
      }
    }

    /// <summary>
    /// Immutable pair of a story ID and its one-character attribute.
    /// </summary>
    internal class StoryIDWithAttribute {
      private int storyID;
      private char attribute;

      internal StoryIDWithAttribute(int storyID, char attribute) {
        this.storyID = storyID;
        this.attribute = attribute;
      }

      internal int StoryID {
        get { return storyID; }
      }

      internal char Attribute {
        get { return attribute; }
      }
    }
  }
}
