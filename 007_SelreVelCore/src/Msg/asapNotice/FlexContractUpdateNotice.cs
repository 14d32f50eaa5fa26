/*
 * Splits a flex contract update body into separate single-contract notices, each built by
 * FlexSingleContractNotice.factory. Every record starts with a length byte.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.Util;

using SelreVel.Core.Msg.FlexNetNotice;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class FlexContractUpdateNotice: BaseServerNotice
    {
        internal FlexContractUpdateNotice(byte[] msg) : base(msg) { }

        private List<FlexSingleContractNotice> cachedNoticeSet = null;
        internal List<FlexSingleContractNotice> getNotices(bool V5, bool conResponse, bool flexLargeVolume)
        {
            // The first result is cached. Later calls return it whatever arguments they pass.
            if (cachedNoticeSet != null)
                return cachedNoticeSet;
            
            cachedNoticeSet = new List<FlexSingleContractNotice>();
            try
            {

                // A contract response carries 4 more bytes before the records, so parsing starts
                // at 21 instead of 17.
                int count = 17 + (conResponse ? 0+4:0); // 4 is B4 length of the FlexContractResponse
                while (count < Bytes.Length)
                {
                    // The record length is the first byte, read as 0–255, plus 6. For example, a
                    // length byte of 10 gives a 16-byte record.
                    int singleConLen = (Bytes[count] & 0xFF) + 6;
                    // A record that would run past the end is dropped, and parsing stops there.
                    if (count + singleConLen > Bytes.Length) 
                        break;
                    byte[] singleConBytes = new byte[singleConLen];
                    for (int iii = 0; iii < singleConLen; iii++)
                        singleConBytes[iii] = Bytes[count + iii];
                    cachedNoticeSet.Add(FlexSingleContractNotice.factory(singleConBytes, V5, flexLargeVolume));

                    count += singleConLen;
                }
            } 
            catch (Exception)
            {
                // if the notice is corrupt, just skip it.
                return null;
            }

            return cachedNoticeSet;
        }
    }
}
