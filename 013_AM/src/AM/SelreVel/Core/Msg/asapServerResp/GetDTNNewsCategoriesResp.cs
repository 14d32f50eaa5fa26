/*
 * Reads news category replies, which come in two shapes chosen by length. Frames longer than 19
 * bytes are entries with a category number, a name and a menu choice. Shorter frames carry only a
 * total entry count.
 */
using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class GetDTNNewsCategoriesResp
        : BaseServerSynchResp
    {
        const int CATEGORY_OFFSET = 17;
        const int CATEGORY_LEN = 2;

        const int NAME_OFFSET = 19;

        internal GetDTNNewsCategoriesResp(byte[] msg)
            : base(msg)
        {
        }

        internal int TotalEntries
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, CATEGORY_OFFSET);	// same offset as Category
            }
        }

        internal int Category
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, CATEGORY_OFFSET);
            }
        }

        internal String Name
        {
            get
            {
                return BytePacker.unpackString(Bytes, NAME_OFFSET);
            }
        }

        internal String MenuChoice
        {
            get
            {
                // The menu choice starts one byte past the name, which assumes each name character
                // takes one byte.
                return BytePacker.unpackString(Bytes, NAME_OFFSET + 1 + Name.Length);
            }
        }

        public override String ToString()
        {
            // Only entry frames have bytes past offset 19 to read strings from.
            if (Bytes.Length > NAME_OFFSET)
            {
                return "GetDTNNewsCategoriesResp Category " + Category + ", Name " + Name + ", MenuChoice " + MenuChoice;
            }
            else
                return "GetDTNNewsCategoriesResp TotalEntries " + TotalEntries;
        }
    }
}
