/*
 * Groups studies that share a scale and symbol. It holds the symbol, a lookup symbol, the scale
 * and the ordered study list.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class StudyGroupData: IDisposable
    {
        #region Constructors

        public StudyGroupData()
        {
            // The list starts empty, while Symbol and LookupSymbol start null.
            Studies = new List<StudyData>();
        }

        #endregion

        #region Properties

        public int Scale
        {
            get;
            set;
        }

        public IList<StudyData> Studies
        {
            get;
            set;
        }

        public string Symbol
        {
            get;
            set;
        }

        public string LookupSymbol
        {
            get;
            set;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Drops the list only, leaving Studies null. Each StudyData in it is not disposed.
        /// </summary>
        public void Dispose()
        {
            if (this.Studies != null)
            {
                this.Studies = null;
            }
        }

        #endregion
    }
}
