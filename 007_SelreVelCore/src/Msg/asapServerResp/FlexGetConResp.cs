/*
 * Parses a Flex get-contract response once, in the constructor, into inum, symbol, type,
 * open/close times, exchange, sub-exchange, scale and holiday id. It also keeps a
 * FlexContractUpdateNotice built from a copy of the same bytes. The fields form a tag stream
 * starting at offset 26. Each tag byte indexes FlexMTabField.mtab_fids for its size and validity,
 * tag 0xfe introduces an extended tag with an explicit size, and a size of 0 means a
 * null-terminated string. Parsing stops after eight wanted fields, at the end of the bytes, or at
 * a tag beyond the table. BuildInstrument passes the whole object to
 * FlexMTab.FlexInstrumentFactory.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Msg.FlexNetNotice;
using SelreVel.Core.Util;
using System;
using System.Collections.Generic;

namespace SelreVel.Core.Msg.asapServerResp
{
  internal class FlexGetConResp : BaseServerSynchResp
  {
		private const int AUTO_UPDATE_OFFSET = 17;
		private const int AUTO_UPDATE_LEN = 2;
        private const int DATA_LEN_OFFSET = AUTO_UPDATE_OFFSET + AUTO_UPDATE_LEN;
        private const int DATA_LEN_LEN = 2;
        private const int DATA_OFFSET = DATA_LEN_OFFSET + DATA_LEN_LEN;

        internal int Inum { get; private set; }
        internal string Symbol { get; private set; }
        internal int Type { get; private set; }
        internal List<OpenCloseTime> OCA { get; private set; }
        internal int Exchange { get; private set; }
        internal byte SubExchange { get; private set; }
        internal int Scale { get; private set; }
        internal byte HolID { get; private set; }

        SelreVel.Core.Msg.asapNotice.FlexContractUpdateNotice fullNotice;

        internal FlexGetConResp(byte[] msg) : base(msg)
        {
            // OCA stays null when the stream has no open/close field.
            OCA = null;
            parse(msg);
        }

		internal bool IsAutoUpdateSet
		{
			get
			{
                return BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) != 0;
            }
		}
        /// <summary>
        /// only gets run once on construction
        /// </summary>
        private void parse(byte[] msg)
        {
            // The notice gets its own copy of the array, so the two objects do not share bytes.
            fullNotice = new FlexContractUpdateNotice((byte[])msg.Clone());

            int indx = 26;
            // 8 equals the number of wanted fields below, so the loop can end before the stream
            // does. A repeated field counts twice.
            int fieldCnt = 8;
            while (indx < msg.Length && fieldCnt > 0)
            {
                int f = msg[indx++] & 0xff;
                // f comes from a byte and is never negative. A tag past the table ends parsing
                // with the remaining properties left at their defaults, and 0xfe only reaches the
                // extended branch when the table is longer than 0xfe.
                if (f >= FlexMTabField.mtab_fids.Length || f < 0)
                {
                    return;
                }
                int sz;
                bool vld = true;
                if (f == 0xfe)
                {
                    // The size byte counts the id byte plus the value. For example, fe 05 03 gives
                    // f = 259 and 4 value bytes, while a size of 0 marks the field invalid and
                    // falls through to string skipping.
                    sz = msg[indx++];
                    if (sz < 1)
                    {
                        vld = false;
                        sz = 0;
                    }
                    else
                    {
                        f = 256 + msg[indx++];
                        sz--;
                    }
                }
                else
                {
                    sz = FlexMTabField.mtab_fids[f].size;
                    vld = FlexMTabField.mtab_fids[f].valid;
                }
                if (vld)
                {
                    switch (f)
                    {
                        case  FlexMTabField.INUM:
                            Inum = BytePacker.unpack4ByteNum(msg, indx);
                            --fieldCnt;
                            break;
                        case  FlexMTabField.SYMBOL:
                            Symbol = BytePacker.unpackString(msg, indx);
                            --fieldCnt;
                            break;
                        case  FlexMTabField.TYPE:
                            Type = BytePacker.unpack2ByteNum(msg, indx);
                            --fieldCnt;
                            break;
                        case  FlexMTabField.MTAB_oca:
                            List<OpenCloseTime> ocaList =
                                new List<OpenCloseTime>(4);

                            // Four entries of 5 bytes each (signed 2-byte open, signed 2-byte
                            // close, 1-byte duration), 20 bytes in all.
                            int k = indx;
                            for (int i = 0; i < 4; ++i)
                            {
                                int openTime = BytePacker.unpack2ByteSigned(msg, k);
                                k += 2;
                                int closeTime = BytePacker.unpack2ByteSigned(msg, k);
                                k += 2;
                                int duration = msg[k++];
                                ocaList.Add(new OpenCloseTime(openTime, closeTime, duration));
                            }
                            OCA = ocaList;
                            --fieldCnt;
                            break;
                        case  FlexMTabField.EXCHANGE:
                            Exchange = BytePacker.unpack2ByteNum(msg, indx);
                            --fieldCnt;
                            break;
                        case  FlexMTabField.SUB_EXCHANGE:
                            SubExchange = msg[indx];
                            --fieldCnt;
                            break;
                        case  FlexMTabField.SCALE:
                            Scale = BytePacker.unpack2ByteNum(msg, indx);
                            --fieldCnt;
                            break;
                        case  FlexMTabField.HOL_ID:
                            HolID = msg[indx];
                            --fieldCnt;
                            break;
                    }
                }
                // A size of 0 means a null-terminated string is skipped, with one extra byte for
                // the terminator; "ABC" advances 4 bytes.
                if (sz <= 0)
                {
                    sz = BytePacker.unpackString(msg, indx).Length + 1;
                }
                indx += sz;
            }
        }
        internal FlexContractUpdateNotice getNotice()
        {
            return fullNotice;
        }
        /// <summary>
        /// This creates an in-process flex contract from the byte array
        /// Used on flex get contracts
        /// </summary>
        internal InstrumentData BuildInstrument()
        {
            return FlexMTab.FlexInstrumentFactory(this);
        }
        public override string ToString()
        {
            return "FlexGetConResp";
        }
  }
}
