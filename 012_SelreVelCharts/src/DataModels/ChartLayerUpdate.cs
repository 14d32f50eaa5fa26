/*
 * Wraps a ChartLayerData with an ID and an integer type code. Dispose only drops the Layer
 * reference; the wrapped layer is not disposed and stays usable by any other holder.
 */
using System;

namespace SelreVel.Charts.DataModels
{
    public class ChartLayerUpdate: IDisposable
    {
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

        public ChartLayerData Layer
        {
            get;
            set;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (this.Layer != null)
            {
                this.Layer = null;
            }
        }

        #endregion
    }
}
