/*
 * Reads exchange information replies, which come in two shapes told apart by length alone. A
 * 23-byte frame is the main message, with an exchange count and name and description block sizes
 * at offsets 17, 19 and 21. Any other length is one exchange entry, which reuses offsets 17 onward
 * for the index, exchange number, holiday ID, filter and type, then a 24-byte open/close table at
 * 25 and two strings from 49. The entry accessors read whatever bytes sit at their offsets, so
 * they only make sense when IsMain is false, and ToString follows the same split.
 */
using System;
using System.Text;
using System.Linq;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class GetExchangeInfoResp
        : BaseServerSynchResp
    {
        const int COUNT_OFFSET = 17;
        const int COUNT_LEN = 2;

        const int NAME_BLOCK_SIZE_OFFSET = 19;
        const int NAME_BLOCK_SIZE_LEN = 2;

        const int DESCRIPTION_BLOCK_SIZE_OFFSET = 21;
        const int DESCRIPTION_BLOCK_SIZE_LEN = 2;

        // this should be the only message without SECONDS implied.
        internal const int GET_EXCHANGE_INFO_MAIN_LEN = 23;

        /// <summary>
        /// Entry fields reuse the main message's offsets 17 to 22, so Index reads the same bytes as
        /// Count.
        /// </summary>
        const int INDEX_OFFSET = 17;
        const int INDEX_LEN = 2;

        const int EXCHANGE_OFFSET = 19;
        const int EXCHANGE_LEN = 2;

        const int HOLIDAY_ID_OFFSET = 21;
        const int HOLIDAY_ID_LEN = 1;

        const int FILTER_OFFSET = 22;
        const int FILTER_LEN = 1;

        const int TYPE_OFFSET = 23;
        const int TYPE_LEN = 2;

        const int OPEN_CLOSE_ARRAY_OFFSET = 25;
        const int OPEN_CLOSE_ARRAY_LEN = 24;

        /// <summary>
        /// The strings start at 25 + 24 = 49, right after the open/close table.
        /// </summary>
        const int DESCRIPTION_OFFSET = OPEN_CLOSE_ARRAY_OFFSET + OPEN_CLOSE_ARRAY_LEN;

        internal GetExchangeInfoResp(byte[] msg)
            : base(msg)
        {
        }

        internal int Count
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);
            }
        }

        internal int NameBlockSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, NAME_BLOCK_SIZE_OFFSET);
            }
        }

        internal int DescriptionBlockSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, DESCRIPTION_BLOCK_SIZE_OFFSET);
            }
        }

        internal int Index
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, INDEX_OFFSET);
            }
        }

        internal int Exchange
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, EXCHANGE_OFFSET);
            }
        }

        internal int HolidayID
        {
            get
            {
                return Bytes[HOLIDAY_ID_OFFSET];
            }
        }

        internal int Filter
        {
            get
            {
                return Bytes[FILTER_OFFSET];
            }
        }

        internal int Type
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, TYPE_OFFSET);
            }
        }

        internal String Name
        {
            get
            {
                // The name is read from DESCRIPTION_OFFSET, and the description follows it.
                return BytePacker.unpackString(Bytes, DESCRIPTION_OFFSET);
            }
        }

        internal String Description
        {
            get
            {
                String name = Name;
                // Skips the name plus one byte, assuming each name character takes one byte, so a
                // 4-character name puts the description at 54.
                return BytePacker.unpackString(Bytes, DESCRIPTION_OFFSET + name.Length + 1);
            }
        }

        // NOTE that since no lock concept is exposed in the native API, no locking of array elements performed in .net code as well
        internal API.Instruments.OpenCloseTime[] OCA
        {
            get
            {
                // Four entries of three 2-byte values fill the 24-byte table; entry i starts at 25
                // + 6i, so entry 2 starts at 37. The first two values are read with
                // unpack2ByteSigned and the third with unpack2ByteNum. A new array is built on
                // every read.
                API.Instruments.OpenCloseTime[] ret = new API.Instruments.OpenCloseTime[4];
                int offset = OPEN_CLOSE_ARRAY_OFFSET;
                for (int i = 0; i < ret.Length; i++)
                {
                    int val1 = BytePacker.unpack2ByteSigned(Bytes, offset);
                    offset += 2;
                    int val2 = BytePacker.unpack2ByteSigned(Bytes, offset);
                    offset += 2;
                    int val3 = BytePacker.unpack2ByteNum(Bytes, offset);
                    offset += 2;
                    ret[i] = new API.Instruments.OpenCloseTime(val1, val2, val3);
                }
                return (ret);
            }
        }

        public bool IsMain   // this should be the only message without SECONDS
        {
            get
            {
                // Only a frame of exactly 23 bytes is the main message; any other length is
                // treated as an entry.
                return (Bytes.Length == GET_EXCHANGE_INFO_MAIN_LEN);
            }
        }

        public override String ToString()
        {
            StringBuilder buff = new StringBuilder("GetExchangeInfoResp [");
            if (Bytes.Length == GET_EXCHANGE_INFO_MAIN_LEN) // it's the main exchange info message
            {
                buff.Append("Count : " + Count);
                buff.Append(", Name block size : " + NameBlockSize);
                buff.Append(", Description block size : " + DescriptionBlockSize);
            }
            else // it's exchange entries
            {
                buff.Append("Index : " + Index);
                buff.Append(", Name : " + Name);
                buff.Append(" - " + Description);
                buff.Append(", Exchange : " + Exchange);
                buff.Append(", HolidayID : " + HolidayID);
                buff.Append(", Filter : " + Filter);
                buff.Append(", Type : " + Type);

                API.Instruments.OpenCloseTime[] oca = OCA;
                buff.Append(", OCA = ");
                for (int i = 0; i < oca.Length; i++)
                {
                    buff.Append("oca[" + i + "] = " + oca[i] + " ");
                }
            }

            buff.Append(" " + base.ToString() + "]");
            return (buff.ToString());
        }
    }
}
