/*
 * Reads a news-category response in one of two shapes that share offset 17. A short first reply
 * uses the 2-byte value there as the total entry count. An entry uses that value as its category
 * number and follows it, from offset 19, with two null-terminated strings: the name, then the menu
 * choice. TotalEntries and Category read the same bytes, and ToString decides the shape by whether
 * the message runs past 19 bytes.
 */
using SelreVel.Core.Util;
using System;

namespace SelreVel.Core.Msg.asapServerResp
{
    internal class GetDTNNewsCategoriesResp : BaseServerSynchResp
    {
        // Header
        private const int CATEGORY_OFFSET = 17;
        private const int CATEGORY_LEN = 2;
        // At first call to request categories, CATEGORY_OFFSET is total number of items
        // to be returned
       
        private const int NAME_OFFSET     = 19;

        internal GetDTNNewsCategoriesResp(byte[] msg) : base(msg) { }

        internal int TotalEntries
        {
            get
            {
                return BytePacker.unpack2ByteNum(this.Bytes, CATEGORY_OFFSET);
            }
        }

        internal int Category
        {
            get
            {
                return BytePacker.unpack2ByteNum(this.Bytes, CATEGORY_OFFSET);
            }
        }

        internal string Name
        {
            get
            {
                return BytePacker.unpackString(this.Bytes, NAME_OFFSET);
            }
        }
        internal string MenuChoice
        {
            get
            {
                // This offset skips the name's null terminator.
                return BytePacker.unpackString(this.Bytes, NAME_OFFSET+this.Name.Length+1);
            }
        }

        /// <summary>
        /// For debugging purposes
        /// ToString
        /// </summary>
        public override String ToString()
        {
            if (this.Bytes.Length > NAME_OFFSET)
                return "GetDTNNewsCategoriesResp Category " + this.Category +
                    ", Name " + this.Name + ", MenuChoice " + this.MenuChoice;
            else
                return "GetDTNNewsCategoriesResp TotalEntries " + this.TotalEntries;
        }

    }
}
