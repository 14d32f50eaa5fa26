using System;
using System.Text;

using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Wrapper around the returned message from a GH server command.
    /// There are two types of messages that could be returned: 
    /// the main messages and the secondary message. 
    /// </summary>
    internal class GetHolidaysResp : BaseServerSynchResp
    {
        private const int COUNT_OFFSET = 17;
        private const int COUNT_LEN = 2;
        private const int STATE_OFFSET = 19;
        private const int STATE_LEN = 1;

        /// <summary>
        /// Main reply: 17 header bytes + count (2) + state (1) = 20. Any other length is a
        /// secondary reply carrying one holiday.
        /// </summary>
        internal const int GET_HOLIDAYS_RESP_MAIN_LEN = 20;

        /// <summary>
        /// The secondary layout reuses offsets 17 and 19 for index and id, overlapping count and
        /// state.
        /// </summary>
        private const int INDEX_OFFSET = 17;
        private const int INDEX_LEN = 2;
        private const int ID_OFFSET = 19;
        private const int ID_LEN = 2;
        private const int DATE_COUNT_OFFSET = 21;
        private const int DATE_COUNT_LEN = 2;
        private const int DATES_OFFSET = 23;
        private const int DATES_LEN = 2;

        /// <summary>
        /// Constructed by Network Manager when a message comes in.
        /// </summary>
        /// <param name="msg">from server</param>
        internal GetHolidaysResp(byte[] msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Return the true if this is a main message matching the request. It
        /// doesn't have the holiday specific date, but is the one with
        /// holidays count.
        /// </summary>
        internal bool IsMain
        {
            get
            {
                return Bytes.Length == GET_HOLIDAYS_RESP_MAIN_LEN;//longer than was used to make main msg.
            }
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
        /// Return the state attribute from the returned message.
        /// This message must be from a main message (no name, description).
        /// </summary>
        internal int State
        {
            get
            {
                return Bytes[STATE_OFFSET];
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
        /// Return the id attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal int Id
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, ID_OFFSET);// always a max of 2 bytes
            }
        }

        /// <summary>
        /// Return the count of dates after date_count attribute in the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal int DateCount
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, DATE_COUNT_OFFSET);
            }
        }

        /// <summary>
        /// Return the array of dates after date_count attribute in the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal DateTime[] Dates
        {
            get
            {
                // DateCount comes from the reply itself, and each date takes 2 bytes starting at
                // 23. A count larger than the bytes actually present makes the read run past the
                // end.
                DateTime[] dates = new DateTime[DateCount];

                int offset = DATES_OFFSET;
                for (int i = 0; i < dates.Length; i++)
                {
                    int date = BytePacker.unpack2ByteNum(Bytes, offset);
                    offset += 2;
                    // Each value is a day count from 1900 and is converted by AspenDate.
                    dates[i] = AspenDate.daysSince1900Factory(date);
                }
                return dates;
            }
        }

        /// <summary>
        /// Return the name attribute from the returned message.
        /// This message must be from a secondary message (with name, description).
        /// </summary>
        internal string HolidayName
        {
            get
            {
                // The name follows the date array. Example: with 3 dates it starts at 23 + 3 * 2 =
                // 29.
                int nameOffset = DATES_OFFSET + DateCount * 2;
                // A reply that ends right after its dates has no name, and null is returned
                // instead of reading past the end.
                if (nameOffset >= Bytes.Length)
                {
                    return null;
                }
                return BytePacker.unpackString(Bytes, nameOffset);
            }
        }

        /// <summary>
        /// Summarize the contents of this response object in a String
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder("GetHolidaysResp [");

            if (Bytes.Length == GET_HOLIDAYS_RESP_MAIN_LEN)
            {
                buf.Append("Count : " + Count);
                buf.Append(", State : " + State);
            }
            else
            {
                // The "Dates :" label is printed before the index and id, so the dates themselves
                // appear at the end of the line.
                buf.Append("Name : " + HolidayName + " Dates : ");
                buf.Append(", Index : " + Index);
                buf.Append(", ID : " + Id);
                buf.Append(", Date count : " + DateCount);
                DateTime[] dates = Dates;
                for (int i = 0; i < dates.Length; i++)
                {
                    buf.Append(" " + dates[i].ToShortDateString());
                }
            }

            buf.Append(" " + base.ToString() + "]");

            return buf.ToString();
        }
    }
}
