/*
 * Resolves symbols through an InstrumentHandler and caches one ScriptInstrument per resolved
 * IInstrument, so repeated lookups share one object. Update forwards each data event to every
 * cached ScriptInstrument. BarCount and Instruments both read that same cache.
 */
using SelreVel.Core;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.Instruments;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.Formulas
{
    public class InstrumentManager
    {
        private InstrumentHandler instrumentHandler;

        private List<IInstrument> instruments = new List<IInstrument>();

        private Dictionary<IInstrument, ScriptInstrument> scriptInstruments = new Dictionary<IInstrument, ScriptInstrument>();

        public InstrumentManager(InstrumentHandler instrumentHandler) {
            this.instrumentHandler = instrumentHandler;
        }

        public InstrumentHandler InstrumentHandler {
            get { return instrumentHandler; }
        }

        public int BarCount
        {
            get {
                int result = Int32.MaxValue;
                foreach (ScriptInstrument si in scriptInstruments.Values)
                {
                    if (si.BarCount < result)
                    {
                        result = si.BarCount;
                    }
                }
                // Example: cached bar counts 250 and 180 give 180. An empty cache leaves
                // Int32.MaxValue, which is returned as 0.
                return result < Int32.MaxValue ? result : 0;
            }
        }

        public IInstrument[] Instruments
        {
            get
            {
                return scriptInstruments.Keys.ToArray();
            }
        }

        /// <summary>
        /// Empties only the instruments list. The scriptInstruments cache behind BarCount,
        /// Instruments and Update keeps its entries.
        /// </summary>
        public void Clear()
        {
            instruments.Clear();
        }

        public ScriptInstrument GetInstrument(String symbol)
        {
            IInstrument inst = instrumentHandler.FindInstrument(symbol);
            ScriptInstrument scriptInst;
            // Keyed by the resolved instrument, so two symbols resolving to the same IInstrument
            // share one ScriptInstrument. A null from FindInstrument makes this lookup throw
            // ArgumentNullException.
            if (!scriptInstruments.TryGetValue(inst, out scriptInst))
            {
                scriptInst = new ScriptInstrument(inst);
                scriptInstruments.Add(inst, scriptInst);
            }
            return scriptInst;
        }


        public void Update(DataEventArgs e)
        {
            InstUpdateCollection updates = e.InstUpdates;
            foreach (ScriptInstrument scriptInst in scriptInstruments.Values)
            {
                InstUpdate update = null;
                // A cached instrument that this event does not mention is passed null.
                if(updates.Contains(scriptInst.Instrument))
                {
                    update = updates[scriptInst.Instrument];
                }
                scriptInst.Update(update);
            }

        }


    }
}
