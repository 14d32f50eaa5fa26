/*
 * Parses an XTicker notice body into ticker packets, each holding typed fields. A packet starts
 * with two 2-byte words. The first word gives the ticker ID and the field count; the second gives
 * the inum. Then come that many fields, each a type byte followed by a value whose size depends on
 * the type. getData parses the whole body on its first call and returns the same collection
 * afterwards.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SelreVel.Core.Util;



namespace SelreVel.Core.Msg.asapNotice
{
    internal class XTickerNotice:BaseServerNotice
    {
        #region Ticker packet
        
        /// <summary>
        /// The value of a field's 3-bit type code; all eight codes 0–7 are named.
        /// </summary>
        private enum tickfidtype { GTTYPE_BYTE = 0,
                                  GTTYPE_USHORT = 1,
                                  GTTYPE_LONG = 2,
                                  GTTYPE_FLOAT = 3,
                                  GTTYPE_DBL = 4,
                                  GTTYPE_SYMBOL = 5,
                                  GTTYPE_STRING = 6,
                                  GTTYPE_ULONG = 7, };



        /// <summary>
        /// One parsed field. fid is the 5-bit field ID from the field's type byte.
        /// </summary>
        internal abstract class TickerData
        {
            internal int fid;

            internal TickerData(int fid)
            {
                this.fid = fid;
            }
        }

        /// <summary>
        /// Holds values from BYTE, USHORT, LONG and ULONG fields.
        /// </summary>
        internal class IntTickerData: TickerData
        {
            internal int intVal;

            internal IntTickerData(int fid, int value): base(fid)
            {
                this.intVal = value;
            }
        }

        /// <summary>
        /// Holds values from FLOAT and DBL fields. Both are read as 4-byte singles.
        /// </summary>
        internal class DoubleTickerData : TickerData
        {
            internal double doubleVal;

            internal DoubleTickerData(int fid, double value)
                : base(fid)
            {
                this.doubleVal = value;
            }
        }

        /// <summary>
        /// Holds values from SYMBOL and STRING fields, with zero characters turned into spaces.
        /// </summary>
        internal class StringTickerData : TickerData
        {
            internal string stringVal;

            internal StringTickerData(int fid, string value)
                : base(fid)
            {
                this.stringVal = value;
            }
        }

        /// <summary>
        /// The IDs stay -1 until getData fills them in.
        /// </summary>
        internal class TickerPacket
        {
            internal int xtickerID;
            internal int inum;
            internal ICollection<TickerData> tickerDataCollection;

            internal TickerPacket()
            {
                tickerDataCollection = new List<TickerData>();
                this.xtickerID = -1;
                this.inum = -1;
            }
        }


        #endregion


        internal XTickerNotice(byte[] msg)
            : base(msg) { }

        private ICollection<TickerPacket> cachedData = null;
        private const int DATA_OFFSET = 17;
        internal ICollection<TickerPacket> getData()
        {
            if (cachedData == null)
            {
                cachedData = new List<TickerPacket>();
                
                int curDataInx = DATA_OFFSET;
                // Bytes.Count() through LINQ is the array length.
                int notiveLength = Bytes.Count();
                // parse whole notice
                while (curDataInx < notiveLength)
                {
                    Int32 xtickerInum = 0;

                    xtickerInum = BytePacker.unpack2ByteNum(Bytes, curDataInx);
                    curDataInx += 2;

                    TickerPacket packet = new TickerPacket();

                    // Low 12 bits hold the ticker ID and the top 4 bits hold the field count
                    // (0–15). For example, 0x3005 gives ID 5 and three fields.
                    packet.xtickerID = (xtickerInum & 0x0FFF);
                    int flag = ((xtickerInum & 0xF000) >> 12);
                    xtickerInum = BytePacker.unpack2ByteNum(Bytes, curDataInx);
                    curDataInx += 2;

                    // Only the low 13 bits are kept. For example, 0xE00A gives inum 10.
                    packet.inum = (xtickerInum & 0x1FFF);

                    for (int  inx = 0; inx < flag; inx++)
                    {
                        xtickerInum = Bytes[curDataInx++];
                        int fid = (xtickerInum & 0x1F);
                        // Low 5 bits give the fid and the top 3 bits give the type. For example,
                        // 0x85 gives fid 5 and type 4 (GTTYPE_DBL).
                        tickfidtype type = (tickfidtype)((xtickerInum & 0xE0) >> 5);

                        if (type == tickfidtype.GTTYPE_DBL ||
                            type == tickfidtype.GTTYPE_FLOAT)
                        {
                            // DBL is also read as a 4-byte single. BitConverter uses the machine's
                            // byte order, not BytePacker's.
                            TickerData tickerData = new DoubleTickerData(fid, BitConverter.ToSingle(Bytes, curDataInx));
                            curDataInx += 4;
                            packet.tickerDataCollection.Add(tickerData);
                        }
                        else if (type == tickfidtype.GTTYPE_SYMBOL ||
                                  type == tickfidtype.GTTYPE_STRING)
                        {
                            StringTickerData tickerData = new StringTickerData(fid, BytePacker.unpackString(Bytes, curDataInx));
                            // Advances past the string and its terminator. This uses the length
                            // before zero characters are replaced, so the replace cannot change
                            // the step.
                            curDataInx += tickerData.stringVal.Length + 1;
                            tickerData.stringVal = tickerData.stringVal.Replace((char)0, ' ');
                            packet.tickerDataCollection.Add(tickerData);
                        }
                        else if (type == tickfidtype.GTTYPE_BYTE)
                        {
                            IntTickerData tickerData = new IntTickerData(fid, Bytes[curDataInx]);
                            curDataInx++;
                            packet.tickerDataCollection.Add(tickerData);
                        }
                        else if (type == tickfidtype.GTTYPE_USHORT)
                        {
                            IntTickerData tickerData = new IntTickerData(fid, BytePacker.unpack2ByteNum(Bytes, curDataInx));
                            curDataInx += 2;
                            packet.tickerDataCollection.Add(tickerData);
                        }
                        else
                        {
                            // LONG (2) and ULONG (7) reach this branch. Both are read as a signed
                            // 4-byte number.
                            IntTickerData tickerData = new IntTickerData(fid, BytePacker.unpack4ByteNum(Bytes, curDataInx));
                            curDataInx += 4;
                            packet.tickerDataCollection.Add(tickerData);
                        }
                    }
                    cachedData.Add(packet);
                }
            }
            return cachedData;
        }

    }
}
