/*
 * Reads a holiday reply that arrives in one of two shapes: a short summary message holding the
 * holiday count and a state byte, or a per-holiday record holding index, ID, a list of day numbers
 * and a name. IsMain tells the two apart by exact length, and ToString uses the same test to
 * choose which fields to print. Every getter decodes from the received bytes on each call, and
 * nothing is cached. Dates are converted through AspenDate as day counts, and the name's position
 * is derived from the date count.
 */
using
    System;
using
    System.Diagnostics;
using
    System.Globalization;
using
    System.Text;
using
    AM.SelreVel.Core.API.TimeServices;
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    //  Holiday Data Buffer Create Format
    //
    //  Count           2 byte unsigned short integer
    //  State           1 byte
    //
    //  Index           2 byte unsigned short integer
    //  ID              2 byte unsigned short integer
    //  DateCount       2 byte unsigned short integer
    //  Dates           2 byte unsigned short array
    //  Name            pascal string
    //
    internal class GetHolidaysResp : BaseServerSynchResp
    {
        private const int COUNT_OFFSET = ASAP_ASSIGNED_LEN;

        private const int COUNT_LEN = 2;

        private const int STATE_OFFSET = ASAP_ASSIGNED_LEN + 2;

        private const int STATE_LEN = 1;

        /// <summary>
        /// Total length of the summary shape: header plus a 2-byte count plus a 1-byte state. Only
        /// a message of exactly this length is treated as the summary.
        /// </summary>
        internal const int GET_HOLIDAYS_RESP_MAIN_LEN = ASAP_ASSIGNED_LEN + 2 + 1;
        /// <summary>
        /// Record fields start at the same position as Count because a record message carries no
        /// count or state.
        /// </summary>
        private const int INDEX_OFFSET = ASAP_ASSIGNED_LEN;

        private const int INDEX_LEN = 2;

        private const int ID_OFFSET = ASAP_ASSIGNED_LEN + 2;

        private const int ID_LEN = 2;

        private const int DATE_COUNT_OFFSET = ASAP_ASSIGNED_LEN + 4;

        private const int DATE_COUNT_LEN = 2;

        private const int DATES_OFFSET = ASAP_ASSIGNED_LEN + 6;

        private const int DATES_LEN = 2;

        internal GetHolidaysResp(byte[] msg) : base(msg)
        {
        }

        internal bool IsMain => Bytes.Length == GET_HOLIDAYS_RESP_MAIN_LEN;

        internal int Count => BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);

        internal int State => Bytes[STATE_OFFSET];

        internal int Index => BytePacker.unpack2ByteNum(Bytes, INDEX_OFFSET);

        internal int Id => BytePacker.unpack2ByteNum(Bytes, ID_OFFSET);

        internal int DateCount => BytePacker.unpack2ByteNum(Bytes, DATE_COUNT_OFFSET);

        internal DateTime[] Dates
        {
            get
            {
                // There is one 2-byte value per date, so a DateCount of 3 reads bytes DATES_OFFSET
                // through DATES_OFFSET + 5.
                var ret = new DateTime[DateCount];
                var offset = DATES_OFFSET;
                for (var i = 0; i < ret.Length; i++)
                {
                    var days = BytePacker.unpack2ByteNum(Bytes, offset);
                    offset += DATES_LEN;
                    // Each 2-byte value is a day count that AspenDate turns into a DateTime.
                    ret[i] = AspenDate.daysSince1900Factory(days);
                }

                return ret;
            }
        }

        internal string HolidayName
        {
            get
            {
                // The name follows the date array, so a DateCount of 2 places it at DATES_OFFSET +
                // 4.
                var nameOffset = DATES_OFFSET + DateCount * DATES_LEN;
                // A record that ends right after its dates has no name, and null is returned
                // instead of reading past the buffer.
                if (nameOffset >= Bytes.Length)
                {
                    return null;
                }

                return BytePacker.unpackString(Bytes, nameOffset);
            }
        }

        public override string ToString()
        {
            var ret = new StringBuilder("GetHolidaysResp [");

            if (Bytes.Length == GET_HOLIDAYS_RESP_MAIN_LEN)
            {
                ret.Append("Count : " + Count);
                ret.Append(", State : " + State);
            }
            else
            {
                ret.Append("Name : " + HolidayName + " Dates : ");
                ret.Append(", Index : " + Index);
                ret.Append(", ID : " + Id);
                ret.Append(", Date count : " + DateCount);
                var d = Dates;
                foreach (var thisDate in d)
                {
                    ret.Append(" " + thisDate.ToShortDateString());
                }
            }

            ret.Append(" " + base.ToString() + "]");

            return ret.ToString();
        }
    }
}
