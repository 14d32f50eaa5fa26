/*
 * Indexes instruments three ways so that one instrument can be found from any of its keys: by Id,
 * by lookup symbol wrapped in an AspenSymbol, and by lookup inum masked to its low 21 bits. Update
 * writes all three maps, RemoveSymbol and ClearSymbol take entries out of them, and SwitchInums
 * moves only the inum entry. The lookup methods return null rather than throwing when a key is
 * absent.
 */
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.BaseCache.Instruments;
using System;
using System.Collections.Generic;
using System.Text;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    class InstrumentCollection
    {
        //
        // holds symbol names and inums and maps each to an inst
        //
        private IDictionary<int, Instrument> serverInumToInstrumentMap;
        private IDictionary<AspenSymbol, Instrument> symbolToInstrumentMap;
        /// <summary>
        /// Count is taken from this map alone, so it counts distinct Ids.
        /// </summary>
        private IDictionary<int, Instrument> instIdToInstrumentMap;

        internal InstrumentCollection()
        {
            serverInumToInstrumentMap = new Dictionary<int, Instrument>();
            symbolToInstrumentMap = new Dictionary<AspenSymbol, Instrument>();
            instIdToInstrumentMap = new Dictionary<int, Instrument>();
        }

        /// <summary>
        /// Keeps the low 21 bits. For example, 0x200005 and 0x000005 both become 5, so inums that
        /// differ only above bit 20 share one entry.
        /// </summary>
        private int maskedInum(int inum)
        {
            return inum & 0x1FFFFF;
        }

        internal Instrument Find(int instId)
        {
            if (!instIdToInstrumentMap.ContainsKey(instId))
            {
                return null;
            }
            return instIdToInstrumentMap[instId];
        }

        /// <summary>
        /// Keys are rebuilt from the instrument's current Id, LookupInum and LookupSymbol, so they
        /// must match what Update stored for the entries to be found.
        /// </summary>
        internal void RemoveSymbol(Instrument inst)
        {
            instIdToInstrumentMap.Remove(inst.Id);
            serverInumToInstrumentMap.Remove(maskedInum(inst.LookupInum));          
            symbolToInstrumentMap.Remove(new AspenSymbol(inst.LookupSymbol));
        }

        internal void ClearSymbol()
        {
            instIdToInstrumentMap.Clear();
            serverInumToInstrumentMap.Clear();
            symbolToInstrumentMap.Clear();
        }

        internal void Update(Instrument baseInst)
        {
            // Indexer assignment replaces any existing entry, so a second instrument with the same
            // symbol or masked inum takes over that key.
            instIdToInstrumentMap[baseInst.Id] = baseInst;    // append or replace
            symbolToInstrumentMap[new AspenSymbol(baseInst.LookupSymbol)] = baseInst;
            // An inum of 0 is never indexed, so FindServerInum cannot return an instrument for it.
            if (baseInst.LookupInum != 0)
                serverInumToInstrumentMap[maskedInum(baseInst.LookupInum)] = baseInst;
        }

        /// <summary>
        /// Moves only the inum index. The Id and symbol maps are left alone, and the instrument's
        /// own LookupInum is not changed here.
        /// </summary>
        internal void SwitchInums(Instrument baseInst, int newInum)
        {
            if (baseInst.LookupInum != 0)
                serverInumToInstrumentMap.Remove(maskedInum(baseInst.LookupInum));
            if (newInum != 0)
                serverInumToInstrumentMap[maskedInum(newInum)] = baseInst;
        }

        internal Instrument FindSymbol(string symbol)
        {

            // Any exception while building the key or looking it up yields null, so a symbol that
            // cannot be parsed looks the same as one that is not present.
            try
            {
                AspenSymbol aspenSymbol = new AspenSymbol(symbol);
                if (!symbolToInstrumentMap.ContainsKey(aspenSymbol))
                {
                    return null;
                }

                return symbolToInstrumentMap[aspenSymbol];
            }
            catch (Exception)
            {
                return null;
            }
        }



        internal Instrument FindServerInum(int serverInum)
        {
            // Masked the same way as when stored, so a server inum with extra high bits still
            // matches.
            serverInum = maskedInum(serverInum);
            if (serverInumToInstrumentMap.ContainsKey(serverInum))
            {
                return serverInumToInstrumentMap[serverInum];
            }

            return null;
        }

        internal int Count
        {
            get
            {
                return instIdToInstrumentMap.Count;
            }
        }

        internal List<Instrument> GetAllInsts()
        {
            try
            {
                // Returns a new list, so the caller can change it without affecting the map. An
                // exception during the copy yields an empty list.
                lock (this)
                {
                    return new List<Instrument>(instIdToInstrumentMap.Values);
                }
                                
            }
            catch (Exception)
            {
                return new List<Instrument>();
            }
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("\nInstrumentCollection:\n");

            foreach (Instrument inst in instIdToInstrumentMap.Values)
            {
                buf.Append(inst.ToString() + "\n");
            }
            return buf.ToString();
        }

        internal void dumpTables()
        {
            try
            {

            }
            finally
            {
            }
        }
    }
}
