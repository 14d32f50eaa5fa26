/*
 * Holds table data for a chart: per-symbol dictionaries of named values, a time series, a daily
 * MTABBarData, and bar index and bar width fields.
 */
using SelreVel.Core.API.TSC;
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class ChartTableData : IDisposable
    {
        #region Constructors

        public ChartTableData()
        {
            // TimeSeries is not created here and stays null until assigned.
            SymbolList = new Dictionary<string, Dictionary<string, Object>>();
        }

        #endregion

        #region Properties

        public MTABBarData MTABBarDay
        { get; set; }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Does nothing. Use Clear to empty and release the collections.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion

        /// <summary>
        /// Empties each inner dictionary in place, so any other holder of those dictionaries sees
        /// them empty too. It then empties the time series and sets both collections to null. Each
        /// inner dictionary must be non-null or Clear throws, and SymbolList must be reassigned
        /// before use afterwards.
        /// </summary>
        public void Clear()
        {
            if (SymbolList != null)
            {
                foreach (KeyValuePair<string, Dictionary<string, Object>> kvp in this.SymbolList)
                {
                    kvp.Value.Clear();
                }
            }

            if (TimeSeries != null)
            {
                TimeSeries.Clear();
            }

            SymbolList = null;
            TimeSeries = null;
        }

        public Dictionary<String, Dictionary<String, Object>> SymbolList;
        public List<Double> TimeSeries;
        public int Type;
        public int RefBar;
        public int CurBar;
        public int ChgBar;
        public BarWidthVal BarWidth;
    }
}
