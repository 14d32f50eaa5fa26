/*
 * Model of one chart layer: its bar width, bar window and data rules, three bar indexes, a list of
 * bar times, the panels drawn in it and an optional symbol array. Panels and Times start as empty
 * lists and Symbols starts as null. Dispose sets all three back to null.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class ChartLayerData: IDisposable
    {
        #region Constructors

        /// <summary>
        /// Symbols stays null until assigned, so unlike Panels and Times, readers must check it
        /// before use.
        /// </summary>
        public ChartLayerData()
        {
            Panels = new List<ChartPanelData>();
            Times = new List<Double>();
            Symbols = null;
        }

        #endregion

        #region Properties

        public string ID
        {
            get;
            set;
        }

        /// <summary>
        /// BarWidth, BarWindow and DataRules stay null unless set, because the constructor does not
        /// create them.
        /// </summary>
        public DataModels.BarWidth BarWidth
        {
            get;
            set;
        }

        public DataModels.BarWindow BarWindow
        {
            get;
            set;
        }

        public DataModels.DataRules DataRules
        {
            get;
            set;
        }

        public int ChgBar
        {
            get;
            set;
        }

        public int CurBar
        {
            get;
            set;
        }

        public int RefBar
        {
            get;
            set;
        }

        public IList<Double> Times
        {
            get;
            set;
        }

        public IList<ChartPanelData> Panels
        {
            get;
            set;
        }

        public int LabelIndex
        {
            get;
            set;
        }
        
        public string[] Symbols
        {
            get;
            set;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases only the references, so contained ChartPanelData objects are not disposed.
        /// Panels, Times and Symbols are all null afterwards, so the layer must not be enumerated
        /// again. A second call changes nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.Panels != null)
            {
                this.Panels = null;
            }
            if (this.Times != null)
            {
                this.Times = null;
            }
            if (this.Symbols != null)
            {
                this.Symbols = null;
            }
        }

        #endregion
    }
}
