/*
 * Model of one chart panel: its group and stack position, a data-ready flag, the study groups it
 * shows and where its price axis sits.
 */
using SelreVel.Charts.Models;
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class ChartPanelData: IDisposable
    {
        /// <summary>
        /// Both indexes start at 0. DataReady starts true because the constructor sets it, not
        /// false as a bool field would by default.
        /// </summary>
        public int GroupIndex;
        public int StackIndex;
        public Boolean DataReady;

        #region Constructors

        public ChartPanelData()
        {
            StudyGroups = new List<StudyGroupData>();  
            DataReady = true;
        }

        #endregion

        #region Properties

        public IList<StudyGroupData> StudyGroups
        {
            get;
            set;
        }

        public PriceAxisPositionFlags PriceAxisPosition
        {get; set;}

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Sets StudyGroups to null without disposing each group.
        /// </summary>
        public void Dispose()
        {
            if (this.StudyGroups != null) 
            {
                this.StudyGroups = null; 
            }
        }

        #endregion
    }
}
