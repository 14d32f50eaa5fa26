/*
 * Decodes an extended ticker notice into a list of packets, each holding a ticker ID, an inum and
 * a list of typed field values. getData walks the bytes after the notice header with one running
 * cursor. For each packet it reads a header word, an inum word, then as many field records as the
 * header gives. Each record is a tag byte followed by a value whose size depends on the 3-bit type
 * in the tag. The list is built on the first call and cached.
 */
using System;
using AM.SelreVel.Core.Util;
using System.Collections.Generic;
using System.Linq;
using AM.SelreVel.Core.API.XTicker;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// 
    /// @see XTickerData
    /// @see iQTickFields 
    /// </summary>
    /// 
    internal class XTickerNotice : BaseServerNotice
    {
        


        /// <summary>
        /// Base of the three value holders. fid is the 5-bit field number from the tag byte, or 16
        /// for the part of a field-0 string after its NUL separator.
        /// </summary>
        internal abstract class TickerData
        {
           internal int fid;
            internal TickerData(int fid)
            {
                this.fid = fid;
            }
        }
       
        internal class IntTickerData : TickerData
        {
            internal int intVal;
            internal IntTickerData(int fid, int value)
                : base(fid)
            {
                intVal = value;
            }
        }
        internal class DoubleTickerData : TickerData
        {
            internal Double doubleVal;
            internal DoubleTickerData(int fid, double value)
                : base(fid)
            {
                doubleVal = value;
            }
        }
        internal class StringTickerData : TickerData
        {
            internal String stringVal;
            internal StringTickerData(int fid, string value)
                : base(fid)
            {
                stringVal = value;
            }
        }

        /// <summary>
        /// One decoded packet, whose field values keep the order in which they appear in the
        /// message.
        /// </summary>
        internal class TickerPacket
        {
            internal int xtickerID;
            internal int inum;

            internal ICollection<TickerData> tickerDataCollection;
            internal TickerPacket()
            {
                //  initially normalized as a list
                tickerDataCollection = new List<TickerData>();

                // reject out of the valid range because we have no other knowledge about what it may be
                xtickerID = -1;
                // −1 marks an ID or inum not yet read. getData overwrites both for every packet it
                // adds, with masked values from 0–4095 and 0–8191.
                inum = -1;
            }
        }


        /// <summary>
        /// Indexed by the 3-bit type taken from a field tag, so declaration order is the wire code:
        /// byte 0, ushort 1, long 2, float 3, double 4, symbol 5, string 6, ulong 7.
        /// </summary>
        private enum tickfidtype
        {
            GTTYPE_BYTE,                    // value is Uint8
            GTTYPE_USHORT,  // value is Uint16
            GTTYPE_LONG,    // value is int32
            GTTYPE_FLOAT,   // value is float
            GTTYPE_DBL,      // Value is double
            GTTYPE_SYMBOL,    // Value is symbeol pointer as Uint32
            GTTYPE_STRING,    // Actual string data passed in
            GTTYPE_ULONG,    // value is unsigned 32 bit
        }

        /// <summary>
        /// Null until the first getData. After that, callers share this one collection, so any
        /// change they make shows up in later calls.
        /// </summary>
        private ICollection<TickerPacket> cachedData;
        private const int DATA_OFFSET = BaseServerNotice.NOTICE_DATA_OFFSET;
        internal XTickerNotice(byte[] msg) : base(msg) { }

        
        internal ICollection<TickerPacket> getData()
        {
            

            if (cachedData == null)
            {
                cachedData = new List<TickerPacket>();
                int i = DATA_OFFSET;
                int len = Bytes.Count<byte>();
                char stxDelimiter = '\0';
                char spaceDelimiter = ' ';
        
                // The loop ends only when the cursor reaches the end of Bytes. Each reader below
                // must advance i by exactly the bytes it consumed, or every later packet is
                // misread.
                while (i < len)
                {      
                    int info = BytePacker.unpack2ByteNum(Bytes, i);
                    i += 2;
                    TickerPacket tickerPacket = new TickerPacket();
                    // The low 12 bits are the ticker ID and the top 4 bits the field count, 0 to
                    // 15; for example, 0x3005 gives ID 5 with 3 fields.
                    tickerPacket.xtickerID = info & 0xFFF;
                    int fields = (info >> 12) & 0xF;

                    string xtickerString = null;
                    string[] subStrings = null;
                    //get inum packet
                    info = BytePacker.unpack2ByteNum(Bytes, i);
                    i += 2;
                    // Only the low 13 bits form the inum; the top 3 bits of this word are dropped.
                    tickerPacket.inum = info & 0x1FFF;



                    //get ticker data
                    for (int j = 0; j < fields; ++j)
                    {
                        info = Bytes[i++];
                        // In the tag byte, the low 5 bits are the field number and bits 5–7 the
                        // value type. For example, 0x65 gives field 5 and type 3, a float.
                        int f = info & 0x1F;
                        
                        XTickerData.XTickerFieldID tickerFid = (XTickerData.XTickerFieldID)(info & 0x1F);
                        tickfidtype fid = (tickfidtype)((info >> 5) & 0x7);

                        if (fid == tickfidtype.GTTYPE_DBL || fid == tickfidtype.GTTYPE_FLOAT)
                        {
                            // Float and double types are both read as 4 bytes via
                            // BitConverter.ToSingle, which uses the machine's byte order, and the
                            // value is stored widened to double.
                            TickerData tickerData = new DoubleTickerData(f, BitConverter.ToSingle(Bytes, i));
                            i += 4;
                            tickerPacket.tickerDataCollection.Add(tickerData);

                        }
                        else if (fid == tickfidtype.GTTYPE_SYMBOL || fid == tickfidtype.GTTYPE_STRING)
                        {
                             StringTickerData stringData = null;
                             xtickerString = null;
                             subStrings = null;
                            //  Get string data
                            xtickerString = BytePacker.xTickerUnpackString(Bytes, i);

                            // move past the string and its terminator
                            i += xtickerString.Length+1;

                            // Trailing NULs are removed so that the split below leaves no empty
                            // last part.
                            xtickerString = xtickerString.TrimEnd(stxDelimiter);
                                
                            // Field 0 holds two parts separated by a NUL. The second part is
                            // stored as field 16 and added before the first part, stored as field
                            // 0. A string with no separator yields only field 0.
                            if (f == 0) //symbol in exchange + symbol is xchg +symbol delimiter + symbol
                            {
                                //Collects string before delimiter into results array
                                subStrings = xtickerString.Split(stxDelimiter);
                                //Checks if string after delimiter exists and stores back into data collection 
                                if (subStrings.Count() > 1)
                                {
                                    stringData = new StringTickerData(16, subStrings[1].Replace(stxDelimiter, spaceDelimiter));
                                    tickerPacket.tickerDataCollection.Add(stringData);
                                }
                                //Checks if string before delimiter exixts and stroe back into collection
                                if (subStrings.Count() > 0)
                                {
                                    stringData = new StringTickerData(0, subStrings[0].Replace(stxDelimiter, spaceDelimiter));
                                    tickerPacket.tickerDataCollection.Add(stringData);
                                }
                               

                            }
                            else
                            {
                                // Other string fields keep any embedded NUL as a space.
                                stringData = new StringTickerData(f, xtickerString.Replace(stxDelimiter, spaceDelimiter));
                                tickerPacket.tickerDataCollection.Add(stringData);
                            }
                        }
                        else if (fid == tickfidtype.GTTYPE_BYTE)
                        {
                            // The byte type takes a single unsigned byte.
                            TickerData intData = new IntTickerData(f, Bytes[i]);
                            i++;
                            tickerPacket.tickerDataCollection.Add(intData);
                        }
                        else if (fid == tickfidtype.GTTYPE_USHORT)
                        {

                            // The unsigned short type takes two bytes.
                            TickerData tickerData = new IntTickerData(f, BytePacker.unpack2ByteNum(Bytes, i));
                            i += 2;
                            tickerPacket.tickerDataCollection.Add(tickerData);

                        }
                        else
                        {
                            // The remaining types, long and ulong, take four bytes read by
                            // unpack4ByteNum into an int.
                            TickerData intData = new IntTickerData(f, BytePacker.unpack4ByteNum(Bytes, i));
                            i += 4;
                            tickerPacket.tickerDataCollection.Add(intData);
                        }
                        
                    }
                    // The packet is added even when its field count is zero.
                    cachedData.Add(tickerPacket);
                }
            }
            return cachedData;
        }
    }
}
