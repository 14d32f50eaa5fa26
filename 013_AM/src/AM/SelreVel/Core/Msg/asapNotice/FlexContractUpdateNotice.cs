/*
 * Splits the body of a flex contract update, starting after the 17-byte notice header, into
 * length-prefixed bundles. Each bundle goes to FlexSingleContractNotice.factory, and the resulting
 * list is kept so the bytes are parsed only on the first getNotices call.
 */
using System.Collections.Generic;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    // A NL_FLEX_CONTRACT_UPDATE.
    /// </summary>
    internal class FlexContractUpdateNotice:BaseServerNotice
    {
        private List<Msg.FlexNetNotice.FlexSingleContractNotice> cachedNoticeSet;
        
        //Constructs a FlexContractUpdateNotice.
        internal FlexContractUpdateNotice(byte[] msg) : base(msg) {}
        
        //Returns the array of FlexSingleContractNotices.
        internal List<FlexNetNotice.FlexSingleContractNotice> getNotices() 
        {
            if(cachedNoticeSet!= null) 
                return cachedNoticeSet;

            cachedNoticeSet = new List<FlexNetNotice.FlexSingleContractNotice>();
            int bundleStartOffset=17;
            while(bundleStartOffset < this.Bytes.Length)
            {
                // A bundle's size is its first byte plus 6, so a first byte of 10 copies 16 bytes
                // and moves the next bundle start from 17 to 33. A bundle that would run past the
                // end stops the scan, and the trailing bytes are dropped.
                int freeRoam = (Bytes[bundleStartOffset]+6); 
                if (freeRoam > this.Bytes.Length - bundleStartOffset)
                    break;
                byte[] singleBundle = new byte[freeRoam];
                        
                for (int i=0 ; i < freeRoam; i++){
                    singleBundle[i]= this.Bytes[bundleStartOffset+i];
                }
                
                cachedNoticeSet.Add(FlexNetNotice.FlexSingleContractNotice.factory(singleBundle));

                bundleStartOffset = (bundleStartOffset + freeRoam);
            }
            return cachedNoticeSet;
        }
    }
}
