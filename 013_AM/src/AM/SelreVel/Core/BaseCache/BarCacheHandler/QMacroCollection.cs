/*
 * Indexes QMacro objects two ways, by numeric Id and by an AspenSymbol built from the macro's
 * symbol text, so Update must run for each macro to keep both maps filled. A lookup by symbol
 * returns null when the symbol is absent, and GetAllQMacros hands out a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Text;

using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.API.Instruments;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    class QMacroCollection
    {
		private IDictionary<AspenSymbol, QMacro> symbolToQMacroMap;
		private IDictionary<int, QMacro> qMacroIdToQMacroMap;

		internal QMacroCollection ()
		{
			this.symbolToQMacroMap = new Dictionary<AspenSymbol, QMacro>();
			this.qMacroIdToQMacroMap = new Dictionary<int, QMacro>();
		}

		internal void Update (QMacro qMacro)
		{
			// Assigning through the indexer overwrites any existing entry with the same key
			// instead of throwing, as Add would.
			this.qMacroIdToQMacroMap[qMacro.Id] = qMacro;
			this.symbolToQMacroMap[new AspenSymbol(qMacro.Symbol)] = qMacro;
		}

		internal QMacro FindSymbol (string symbol)
		{
			AspenSymbol aspenSymbol = new AspenSymbol(symbol);
			if (!this.symbolToQMacroMap.ContainsKey(aspenSymbol))
			{
				return null;
			}
			else
			{
				return this.symbolToQMacroMap[aspenSymbol];
			}
		}

		internal List<QMacro> GetAllQMacros ()
		{
			try
			{
				// Copies the values inside the lock so the caller gets a separate list; any
				// exception during the copy yields an empty list instead.
				lock (this)
				{
					return new List<QMacro>(this.qMacroIdToQMacroMap.Values);
				}
			}
			catch (Exception)
			{
				return new List<QMacro>();
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("\nInstrumentCollection:\n");
			foreach (QMacro qMacro in this.qMacroIdToQMacroMap.Values)
			{
				sb.Append(qMacro.ToString() + "\n");
			}
			return sb.ToString();
		}

		internal void dumpTables()
		{
		}

    }
}
