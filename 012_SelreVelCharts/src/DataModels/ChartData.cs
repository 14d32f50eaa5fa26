/*
 * Top-level chart model holding an ID, a type code, an ordered list of layers and the index of the
 * primary layer within that list.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class ChartData : IDisposable
    {
        #region Constructors

        public ChartData()
        {
            // Starts with an empty list, so layers can be appended without a null check until
            // Dispose.
            Layers = new List<ChartLayerData>();
        }

        #endregion

        #region Properties

        public string ID
        {
            get;
            set;
        }

        public int Type
        {
            get;
            set;
        }

        public IList<ChartLayerData> Layers
        {
            get;
            set;
        }

        public int PrimaryLayerIndex
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Only drops the reference to Layers, which is null afterwards. The layers themselves are
        /// not disposed.
        /// </summary>
        public void Dispose()
        {
            if (this.Layers != null)
            {
                this.Layers = null;
            }
        }
    }
}
