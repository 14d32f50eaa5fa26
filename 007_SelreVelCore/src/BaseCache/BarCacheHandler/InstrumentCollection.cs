/*
 * Keeps three concurrent dictionaries that point at the same Instrument objects, keyed by
 * instrument id, by symbol wrapped in an AspenSymbol, and by server inum reduced to its low 21
 * bits. Update writes all three maps under a lock on this instance, and SwitchInums moves only the
 * inum entry. The Find methods read without that lock. Count and GetAllInsts report only the id
 * map. auditSymbolsAndInums and dumpTables walk the maps to check and log how consistent they are,
 * raising the log level to debug and restoring it when they finish.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Util;
using SelreVel.Logging;
using System.Reflection;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Utility Collection class for Instrument .  By extending Instrument, we
    /// insure that only Instruments can be collected here.
    /// </summary>
    internal class InstrumentCollection
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Keyed by the masked inum, so two inums that differ only above bit 20 share one slot. An
        /// instrument whose LookupInum is zero is never entered here.
        /// </summary>
        private IDictionary<int, Instrument> serverInumToInstrumentMap;
        private IDictionary<AspenSymbol, Instrument> symbolToInstrumentMap;
        private IDictionary<int, Instrument> instIdToInstrumentMap;

        internal InstrumentCollection()
        {
            this.serverInumToInstrumentMap = new ConcurrentDictionary<int, Instrument>();
            this.symbolToInstrumentMap = new ConcurrentDictionary<AspenSymbol, Instrument>();
            this.instIdToInstrumentMap = new ConcurrentDictionary<int, Instrument>();
        }

        /// <summary>
        /// Keeps the low 21 bits, so 0x00A00005 and 0x00000005 both become 5, and -1 becomes
        /// 0x1FFFFF. Storing and lookup both go through this so their keys match.
        /// </summary>
        private static int maskedInum(int inum)
        {
            return inum & 0x1FFFFF;
        }

        /// <summary>
        /// Find Instrument in collection by its id
        /// </summary>
        /// <param name="instId"></param>
        /// <returns></returns>
        internal Instrument Find(int instId)
        {
            Instrument inst;
            // Returns null when the id is unknown.
            return instIdToInstrumentMap.TryGetValue(instId, out inst) ? inst : null;
        }

        internal void Update(Instrument baseInst)
        {
            // Each map is thread-safe alone, but the three writes must not interleave with
            // SwitchInums or with the snapshot in GetAllInsts, which take the same lock. Readers
            // do not lock, so they can see a partly applied update.
            lock (this) // Need LOCK around the update because FindSymbol(), FindInumm() etc. are not atomic.
            {
                instIdToInstrumentMap[baseInst.Id] = baseInst;

                // An equal key already in the map is replaced, so the newest instrument wins.
                // Nothing in this class removes id or symbol entries.
                symbolToInstrumentMap[new AspenSymbol(baseInst.LookupSymbol)] = baseInst;

                // A zero inum means the instrument has no server entry. The audit accepts that
                // only outside the watch states.
                if (baseInst.LookupInum != 0)
                {
                    serverInumToInstrumentMap[maskedInum(baseInst.LookupInum)] = baseInst;
                }
            }
        }

        /// <summary>
        /// The old key is computed from baseInst.LookupInum, and this method does not change that
        /// property. Call it while LookupInum still holds the old inum, or the stale entry stays in
        /// the map.
        /// </summary>
        internal void SwitchInums(Instrument baseInst, int newInum)
        {
            lock (this) // Need LOCK around the SwitchInums() because FindSymbol(), FindInumm() etc. are not atomic.
            {
                if (baseInst.LookupInum != 0)
                {
                    // Removes whatever instrument is stored under the masked key, even if it is
                    // not baseInst.
                    serverInumToInstrumentMap.Remove(maskedInum(baseInst.LookupInum));
                }
                if (newInum != 0)
                {
                    serverInumToInstrumentMap[maskedInum(newInum)] = baseInst;
                }
            }
        }

        /// <summary>
        /// Find Instrument in 'our' collection by its symbol.
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        internal Instrument FindSymbol(String symbol)
        {
            try
            {
                // A symbol that AspenSymbol rejects, or any failure in the lookup, is logged and
                // turns into a null result instead of an exception.
                AspenSymbol asymbol = new AspenSymbol(symbol);

                Instrument inst = null;
                return symbolToInstrumentMap.TryGetValue(asymbol, out inst) ? inst : null;
            }
            catch (Exception e)
            {
                log.Error("Bad symbol <" + symbol + ">", e);
                return null;
            }
        }

        /// <summary>
        /// Find Instrument in our collection by INUM.
        /// </summary>
        /// <param name="inum"></param>
        /// <returns></returns>
        internal Instrument FindServerInum(int serverInum)
        {
            // Masked the same way as in Update and SwitchInums, so a full server inum finds the
            // stored entry.
            serverInum = maskedInum(serverInum);
            Instrument inst;
            return serverInumToInstrumentMap.TryGetValue(serverInum, out inst) ? inst : null;
        }

        /// <summary>
        /// Route the count methods
        /// </summary>
        internal int Count
        {
            // Only the id map is counted, and the symbol and inum maps can hold a different number
            // of entries.
            get { return instIdToInstrumentMap.Count; }
        }

        /// <summary>
        /// Return a copy of all instruments known in strCache
        /// </summary>
        internal List<Instrument> GetAllInsts()
        {
            try
            {
                lock (this)
                {
                    // Copies the values into a new list, so later updates do not show up in the
                    // returned list.
                    return new List<Instrument>(instIdToInstrumentMap.Values);
                }
            }
            catch (Exception e)
            {
                // On failure the caller gets an empty list, never null.
                log.Error(e, e);
                return new List<Instrument>();
            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("\nInstrumentCollection:\n");
            foreach (KeyValuePair<int, Instrument> pair in instIdToInstrumentMap)
            {
                sb.Append(pair.Value.ToString() + "\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// This method does an audit of the client side symbol and inum maps checking for
        /// possible inconsistency.
        /// </summary>
        /// <returns>true if no problems were found, false otherwize</returns>
        internal bool auditSymbolsAndInums()
        {
            // Every check below only sets this flag and the audit keeps going. An exception ends
            // the audit early, and the result then reflects only the checks made before it.
            bool problem = false;

            try
            {
                // The level is raised for this object and restored in finally, even when an
                // exception is thrown.
                LogManager.SetLogLevel(this, LogLevel.DEBUG);

                foreach (KeyValuePair<int, Instrument> pair in instIdToInstrumentMap)
                {
                    Instrument inst = pair.Value;

                    if (inst != null)
                    {
                        // First pass: each instrument in the id map must be found by its own
                        // symbol and by its own inum, and both lookups must return that same
                        // object.
                        Instrument check = FindSymbol(inst.LookupSymbol);
                        if (check == null)
                        {
                            log.Error("AUDIT: instrument " + inst + " Symbol missing from symbolToInstrumentMap");
                            problem = true;
                        }
                        else if (check != inst)
                        {
                            log.Error("AUDIT: instrument " + inst + " Symbol points to " + check);
                            problem = true;
                        }

                        if (inst.LookupInum != 0)
                        {
                            check = FindServerInum(inst.LookupInum);
                            if (check == null)
                            {
                                log.Error("AUDIT: instrument " + inst + " Inum missing from symbolToInstrumentMap");
                                problem = true;
                            }
                            else if (check != inst)
                            {
                                log.Error("AUDIT: instrument " + inst + " Inum points to " + check);
                                problem = true;
                            }
                        }
                        else
                        {
                            // A zero inum is reported only for the three watch states and passes
                            // silently in any other state.
                            switch (inst.State)
                            {
                                case InstState.WATCHING:
                                case InstState.REAL_TIME_WATCH:
                                case InstState.PRIVATE_WATCH:
                                    log.Error("AUDIT: instrument " + inst + " lookupInum is zero ");
                                    problem = true;
                                    break;

                                default:
                                    break;
                            }
                        }

                        // A watching instrument must have InstData whose ServerInum equals
                        // LookupInum, unless the instrument is pseudo. Both inums are logged in
                        // hex.
                        if (inst.State == InstState.WATCHING)
                        {
                            if (inst.InstData == null)
                            {
                                log.Error("AUDIT: instrument " + inst + " instData is null ");
                                problem = true;
                            }
                            else if (inst.InstData.ServerInum != inst.LookupInum && !inst.IsPseudo)
                            {
                                log.Error("AUDIT: instrument " + inst + " real inum mismatch " + Convert.ToString(inst.InstData.ServerInum, 16) + " vs. " + Convert.ToString(inst.LookupInum, 16));
                                problem = true;
                            }
                        }
                    }
                }

                // Second pass: every instrument in the symbol map must also be in the id map,
                // compared by reference. The inner linear scan makes this cost about symbols times
                // ids.
                foreach (KeyValuePair<AspenSymbol, Instrument> pair in symbolToInstrumentMap)
                {
                    Instrument inst = pair.Value;

                    if (inst != null)
                    {
                        bool hasIt = false;
                        foreach (KeyValuePair<int, Instrument> idPair in instIdToInstrumentMap) 
                        {
                            Instrument idInst = idPair.Value;
                            if (inst == idInst)
                            {
                                hasIt = true;
                                break;
                            }
                        }

                        if (!hasIt)
                        {
                            log.Error("AUDIT: instIdToInstrumentMap does not contain instrument from symbolToInstrumentMap " + inst);
                            problem = true;
                        }
                    }
                }

                // Third pass: the same reference check for every instrument in the inum map.
                foreach (KeyValuePair<int, Instrument> pair in serverInumToInstrumentMap)
                {
                    Instrument inst = pair.Value;

                    if (inst != null)
                    {
                        bool hasIt = false;
                        foreach (KeyValuePair<int, Instrument> idPair in instIdToInstrumentMap)
                        {
                            Instrument idInst = idPair.Value;
                            if (inst == idInst)
                            {
                                hasIt = true;
                                break;
                            }
                        }

                        if (!hasIt)
                        {
                            log.Error("AUDIT: instIdToInstrumentMap does not contain instrument from symbolToInstrumentMap " + inst);
                            problem = true;
                        }
                    }
                }

                // Fourth pass: each instrument's own bar cache audit runs only for instruments
                // present in the inum map, so instruments with a zero inum are skipped.
                foreach (KeyValuePair<int, Instrument> pair in serverInumToInstrumentMap)
                {
                    Instrument inst = pair.Value;
                    if (inst != null)
                    {
                        if (!inst.AuditBarCache())
                        {
                            problem = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Error in audit", e);
            }
            finally
            {
                LogManager.RestoreLogLevel(this);
            }
            return !problem;
        }

        /// <summary>
        /// Logs each key and value of all three maps at info level. Symbol map values use
        /// ToFullString and print NULL for a null value. Errors are logged and not thrown.
        /// </summary>
        internal void dumpTables()
        { 
            try
            {
                LogManager.SetLogLevel(this, LogLevel.DEBUG);
                log.Info("DUMP BEGIN CACHE ID COLLECTION");
                foreach (KeyValuePair<int, Instrument> pair in instIdToInstrumentMap)
                {
                    log.Info("DUMP KEY [" + pair.Key + "] value [" + pair.Value + "]");
                }
                log.Info("DUMP END CACHE ID COLLECTION");

                log.Info("DUMP BEGIN SERVER INUM MAP");
                foreach (KeyValuePair<int, Instrument> pair in serverInumToInstrumentMap)
                {
                    log.Info("DUMP KEY [" + pair.Key + "] value [" + pair.Value + "]");
                }
                log.Info("DUMP END SERVER INUM MAP");

                log.Info("DUMP BEGIN SYMBOL MAP");
                foreach (KeyValuePair<AspenSymbol, Instrument> pair in symbolToInstrumentMap)
                {
                    Instrument inst = pair.Value;
                    log.Info("DUMP KEY [" + pair.Key + "] value [" + ((inst == null) ? "NULL" : inst.ToFullString()) + "]");
                }
                log.Info("DUMP END SYMBOL MAP");
            }
            catch (Exception e)
            {
                log.Error("Error in DumpTables", e);
            }
            finally
            {
                LogManager.RestoreLogLevel(this);
            }
        }
    }
}
