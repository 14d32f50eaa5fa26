using System;
using System.Text;

using SelreVel.Core.API.Instruments;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Wrapper around the returned message from a GX server command.
    /// There are two types of messages that could be returned: 
    /// the ones without the name and description are the "main" messages.
    /// The ones with the name and description are the "secondary" messages.
    /// </summary>
    ///
    /// Most message attributes have offsets that are set in the message
    /// size. Hence on the secondary messages these offsets, while they
    /// are used, are fictitious. They can be calculated from the value of
    /// the name and description attributes.
    internal class GetExchangeInfoResp : BaseServerSynchResp
    {
        /// <summary>
        /// Fields of the main reply start at offset 17, right after the common header; the
        /// secondary layout below reuses the same offsets for different fields.
        /// </summary>
        private const int COUNT_OFFSET = 17;
        private const int COUNT_LEN = 2;
        private const int NAME_BLOCK_SIZE_OFFSET = 19;
        private const int NAME_BLOCK_SIZE_LEN = 2;
        private const int DESCRIPTION_BLOCK_SIZE_OFFSET = 21;
        private const int DESCRIPTION_BLOCK_SIZE_LEN = 2;

        /// <summary>
        /// A main reply is exactly 17 header bytes plus count, name block size and description
        /// block size, each 2 bytes: 17 + 2 + 2 + 2 = 23. IsMain and ToString tell the two layouts
        /// apart by this length alone.
        /// </summary>
        internal const int GET_EXCHANGE_INFO_MAIN_LEN = 23;


        /// <summary>
        /// Secondary reply layout. These offsets overlap the main ones, so reading a main-only
        /// property on a secondary reply returns unrelated bytes.
        /// </summary>
        private const int INDEX_OFFSET = 17;
        private const int INDEX_LEN = 2;
        private const int EXCHANGE_OFFSET = 19;
        private const int EXCHANGE_LEN = 2;
        private const int HOLIDAY_ID_OFFSET = 21;
        private const int HOLIDAY_ID_LEN = 1;
        private const int FILTER_OFFSET = 22;
        private const int FILTER_LEN = 1;
        private const int TYPE_OFFSET = 23;
        private const int TYPE_LEN = 2;

        /// <summary>
        /// Four entries of three 2-byte fields each: 4 * 6 = 24 bytes, so the array ends at 25 + 24
        /// = 49, where the name string begins.
        /// </summary>
        private const int OPEN_CLOSE_ARRAY_OFFSET = 25;
        private const int OPEN_CLOSE_ARRAY_LEN = 24; // 4 open close tiems of 6 bytes each
        private const int DESCRIPTION_OFFSET = 49;

        /// <summary>
        /// Constructed by Network Manager when a message comes in.
        /// </summary>
        /// <param name="msg">from server</param>
        internal GetExchangeInfoResp(byte[] msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Return the count attribute from the returned message.
        /// This message must be from a main message (no name, description).
        /// </summary>
        internal int Count
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);
            }
        }

        /// <summary>
        /// Return the nameBlockSize attribute from the returned message.
        /// This message must be from a main message (no name, description).
        /// </summary>
        internal int NameBlockSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, NAME_BLOCK_SIZE_OFFSET);
            }
        }

        /// <summary>
        /// Return the descriptionBlockSize attribute from the returned message.
        /// This message must be from a main message (no name, description).
        /// </summary>
        internal int DescriptionBlockSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, DESCRIPTION_BLOCK_SIZE_OFFSET);
            }
        }

        /// <summary>
        /// Return the index attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal int Index
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, INDEX_OFFSET);
            }
        }

        /// <summary>
        /// Return the exchange attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal int Exchange
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, EXCHANGE_OFFSET);
            }
        }

        /// <summary>
        /// Return the holidayID attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal int HolidayID
        {
            get
            {
                return Bytes[HOLIDAY_ID_OFFSET];
            }
        }

        /// <summary>
        /// Return the filter attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal int Filter
        {
            get
            {
                return Bytes[FILTER_OFFSET];
            }
        }

        /// <summary>
        /// Return the type attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal int Type
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, TYPE_OFFSET);
            }
        }

        /// <summary>
        /// Return the name attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal string Name
        {
            get
            {
                // The name is read from the first byte after the open/close array, so
                // DESCRIPTION_OFFSET is really where the name starts.
                return BytePacker.unpackString(Bytes, DESCRIPTION_OFFSET);
            }
        }

        /// <summary>
        /// Return the description attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal string Description
        {
            get
            {
                // The description follows the name and its one-byte terminator. The offset is
                // computed from the decoded string's length, which matches the byte count only
                // when each character was stored as one byte.
                string name = Name;
                return BytePacker.unpackString(Bytes, DESCRIPTION_OFFSET + name.Length + 1);
            }
        }

        /// <summary>
        /// Return the Open Close Array 'oca' list from the bytes that were sent.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal OpenCloseTime[] OCA
        {
            get
            {
                // Always four entries, read at fixed 6-byte steps. Example: entry 2 starts at 25 +
                // 2 * 6 = 37.
                OpenCloseTime[] oca = new OpenCloseTime[4];

                int ocaOffset = OPEN_CLOSE_ARRAY_OFFSET;
                for (int i = 0; i < oca.Length; i++)
                {
                    // The day and open time are read as signed values and the close time as
                    // unsigned, so only the first two can come out negative.
                    int openday = BytePacker.unpack2ByteSigned(Bytes, ocaOffset);
                    ocaOffset += 2;
                    int openTime = BytePacker.unpack2ByteSigned(Bytes, ocaOffset);
                    ocaOffset += 2;
                    int closeTime = BytePacker.unpack2ByteNum(Bytes, ocaOffset);
                    ocaOffset += 2;
                    oca[i] = new OpenCloseTime(openday, openTime, closeTime);
                }

                return oca;
            }
        }

        
        /// <summary>
        /// Return the true if this is a main message matching the request. It
        /// doesn't have the name and description fields, but is the one with
        /// actual data.
        /// </summary>
        public bool IsMain
        {
            get
            {
                // Any other length, shorter or longer, is treated as a secondary reply.
                return Bytes.Length == GET_EXCHANGE_INFO_MAIN_LEN;//longer than was used to make main msg.
            }
        }
        

        /// <summary>
        /// Summarize the contents of this response object in a String
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder("GetExchangeInfoResp [");
            
            // The same length test as IsMain picks which field set is printed, because reading the
            // other layout would decode the wrong bytes.
            if (Bytes.Length == GET_EXCHANGE_INFO_MAIN_LEN)
            {
                buf.Append("Count : " + Count);
                buf.Append(", Name block size : " + NameBlockSize);
                buf.Append(", Description block size : " + DescriptionBlockSize);
            }
            else
            {
                buf.Append("Index : " + Index);
                buf.Append(", Name : " + Name + " - " + Description);
                buf.Append(", Exchange : " + Exchange);
                buf.Append(", HolidayID : " + HolidayID);
                buf.Append(", Filter : " + Filter);
                buf.Append(", Type : " + Type);
                OpenCloseTime[] oca = OCA;
                buf.Append(", OCA = ");
                for (int i = 0; i < oca.Length; i++)
                {
                    buf.Append("oca[" + i + "] = " + oca[i] + " ");
                }
            }
            buf.Append(" " + base.ToString() + "]");

            return buf.ToString();
        }
    }
}
