using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SelreVel.Logging;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.BaseCache.BarCacheHandler {
    /// <summary>
    /// This class maintains a collection of QMacros.  This collection is thread safe.  
    /// </summary>
    internal class QMacroCollection {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Both maps hold the same QMacro objects: the id map is keyed by QMacro.Id, the symbol map
        /// by an AspenSymbol built from QMacro.Symbol.
        /// </summary>
        private IDictionary<AspenSymbol, QMacro> symbolToQMacroMap;
        private IDictionary<int, QMacro> qMacroIdToQMacroMap;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal QMacroCollection() {
            this.symbolToQMacroMap = new ConcurrentDictionary<AspenSymbol, QMacro>();
            this.qMacroIdToQMacroMap = new ConcurrentDictionary<int, QMacro>();
        }

        /// <summary>
        /// Update the QMacro Collection on the data provided.  
        /// The QMacro is stored under its Id and under its Symbol, replacing
        /// any QMacro previously stored under either key.
        /// </summary>
        /// <param name="qMacro">The QMacro to update</param>
        internal void Update(QMacro qMacro) {
            // The two writes are separate, so a concurrent reader can find a QMacro by id before
            // it can be found by symbol. A later QMacro with the same id or symbol replaces the
            // earlier one under that key only.
            qMacroIdToQMacroMap[qMacro.Id] = qMacro;
            symbolToQMacroMap[new AspenSymbol(qMacro.Symbol)] = qMacro;
        }

        /// <summary>
        /// Find a QMacro on the Id number.  If a QMacro is not found null
        /// is returned.
        /// </summary>
        /// <param name="qMacroId">Id of THE QMacro GROUP</param>
        /// <returns></returns>
        internal QMacro FindId(int qMacroId) {
            QMacro qMacro;
            if (qMacroIdToQMacroMap.TryGetValue(qMacroId, out qMacro)) return qMacro;
            return null;
        }

        /// <summary>
        /// NOT REALLY THREADSAFE / JUST ACCURATE.
        /// Returns the count of how many QMacroIDs are being managed in the system.
        /// </summary>
        internal int Count
        {
            get
            {
                // Counts id entries only; the symbol map can hold a different number of entries.
                return qMacroIdToQMacroMap.Count;
            }
        }

        /// <summary>
        /// Find a base/root QM by Symbol.  
        /// </summary>
        /// <param name="symbol">String representation of the QM symbol</param>
        /// <returns></returns>
        internal QMacro FindSymbol(string symbol)
        {
            // The key is built the same way as in Update, so a lookup matches whatever AspenSymbol
            // treats as equal.
            AspenSymbol key = new AspenSymbol(symbol);
            QMacro qmacro;
            if (symbolToQMacroMap.TryGetValue(key, out qmacro)) return qmacro;
            return null;
        }

        /// <summary>
        /// Returns a copy of all QMacros stored in this collection.
        /// </summary>
        internal List<QMacro> GetAllQMacros() {
            try {
                lock (this) {
                    // The returned list is a new copy, so callers may change it without touching
                    // the collection. On any exception an empty list is returned instead of
                    // throwing.
                    return new List<QMacro>(qMacroIdToQMacroMap.Values);
                }
            } catch (Exception exception) {
                log.Error(exception, exception);
                return new List<QMacro>();
            }
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("\nInstrumentCollection:\n");
            foreach (KeyValuePair<int, QMacro> entry in this.qMacroIdToQMacroMap) {
                var qMacro = entry.Value;
                sb.Append(qMacro.ToString() + "\n");
            }

            return sb.ToString();
        }

        internal void dumpTables() {
            try {
                // The level is raised for this object only while dumping. It is restored in
                // finally, even when logging fails.
                LogManager.SetLogLevel(this, LogLevel.DEBUG);
                log.Info("DUMP BEGIN SYMBOL TO QMACRO COLLECTION");
                foreach (KeyValuePair<AspenSymbol, QMacro> kvp in symbolToQMacroMap) {
                    log.Info("DUMP KEY [" + kvp.Key + "] value [" + kvp.Value + "]");
                }
                log.Info("DUMP END SYMBOL TO QMACRO COLLECTION");
                log.Info("DUMP BEGIN QMACRO ID MAP");
                foreach (KeyValuePair<int, QMacro> kvp in qMacroIdToQMacroMap) {
                    log.Info("DUMP KEY [" + kvp.Key + "] value [" + kvp.Value.ToFullString() + "]");
                }
                log.Info("DUMP END QMACRO ID MAP");
            } catch (Exception exception) {
                log.Error("Error in DumpTables", exception);
            } finally {
                LogManager.RestoreLogLevel(this);
            }
        }
    }
}
