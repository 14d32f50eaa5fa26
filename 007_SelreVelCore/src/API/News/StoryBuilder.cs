using System;

using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Util;

namespace SelreVel.Core.API.News
{
    /// <summary>
    /// Helper class to build up a very long news story from several responses
    /// </summary>
    internal class StoryBuilder
    {
        /// <summary>
        /// Buffer capacity; AddBytes rejects a segment that would fill it completely, so at most
        /// 15999 compressed bytes are kept.
        /// </summary>
        private const int MAX_STORY_SIZE = 16000;
        bool firstMsg;
        BaseClientSynchRqst rqst;
        byte[] compressedStoryBytes;
        int compressedStoryIndex;
        int compressedLength;
        string cachedStory;

        /// <summary>
        /// Take the request created
        /// </summary>
        /// <param name="rqst"></param>
        internal StoryBuilder(BaseClientSynchRqst rqst)
        {
            firstMsg = true;
            this.rqst = rqst;
            compressedStoryBytes = new byte[MAX_STORY_SIZE];
        }

        /// <summary>
        /// Does the request match the original request trying to be built
        /// </summary>
        /// <param name="newRqst"></param>
        /// <returns></returns>
        internal bool RequestMatches(BaseClientSynchRqst newRqst)
        {
            // Compares by reference, so only the same request object matches.
            return rqst == newRqst;
        }

        private bool IsFinished
        {
            // Finished only when the byte count equals the announced size exactly; a segment that
            // overshoots the size leaves it unfinished for good.
            get { return (compressedLength > 0 && compressedStoryIndex == compressedLength); }
        }

        /// <summary>
        /// Return the story.  If the story is still being built and isn't done yet, it will return "".
        /// </summary>
        internal string UncompressedStory
        {
            get
            {
                if (!IsFinished)
                {
                    return "";
                }
                if (cachedStory == null)
                {
                    AGCompression compressor = new AGCompression();
                    // The whole 16000-byte buffer is passed, not just compressedLength bytes, so
                    // the decompressor has to stop on its own.
                    byte[] rawBytes = compressor.uncompressedData(compressedStoryBytes);
                    char[] rawChars = new char[rawBytes.Length];
                    for (int i = 0; i < rawBytes.Length; i++)
                    {
                        // Zero bytes are shown as spaces, and every other byte is mapped straight
                        // to the char with the same value.
                        if (rawBytes[i] == 0)
                        {
                            rawChars[i] = ' ';
                        }
                        else
                        {
                            rawChars[i] = (char)rawBytes[i];
                        }
                    }
                    cachedStory = new string(rawChars);
                }
                return cachedStory;
            }
        }

        /// <summary>
        /// Add the next message and return true if the story is fully built
        /// </summary>
        /// <param name="resp"></param>
        /// <returns></returns>
        internal bool AddNextMessage(GetNewsStoryResp resp)
        {
            // The first response of either kind carries only the total compressed size, and its
            // data segment is ignored.
            if (firstMsg)
            {
                firstMsg = false;
                compressedLength = resp.CompressedStorySize;
                return false; // first message just gives size to follow
            }
            AddBytes(resp.CompressedDataSegment);
            return IsFinished;
        }
        internal bool AddNextMessage(GetNumberedStoryResp resp)
        {
            if (firstMsg)
            {
                firstMsg = false;
                compressedLength = resp.CompressedStorySize;
                return false; // first message just gives size to follow
            }
            AddBytes(resp.CompressedDataSegment);
            return IsFinished;
        }

        private void AddBytes(byte[] partialStory)
        {
            // sanity check to avoid overflow
            if (compressedStoryIndex + partialStory.Length >= MAX_STORY_SIZE)
            {
                throw new ArgException("GetNewsStoryResp response data overflow");
            }
            Array.Copy(partialStory, 0, compressedStoryBytes, compressedStoryIndex, partialStory.Length);
            compressedStoryIndex += partialStory.Length;
            // covered index check in IsFinished
        }
    }
}
