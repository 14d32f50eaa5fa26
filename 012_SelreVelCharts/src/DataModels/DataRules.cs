/*
 * Chart-side copy of the core DataRules: four flags, the included session flags and a cache bar
 * count.
 */
using SelreVel.Core.API.TSC;
using System;

namespace SelreVel.Charts.DataModels
{
    public class DataRules
    {
        #region Constructors

        /// <summary>
        /// All values stay false or zero, with Sessions at its zero value.
        /// </summary>
        public DataRules()
        {
        }

        /// <summary>
        /// Two names differ from the source: NoGap is stored as NoGaps and IncludedSessions as
        /// Sessions. The copy is taken once and does not follow later changes.
        /// </summary>
        public DataRules(SelreVel.Core.API.TSC.DataRules rules)
        {
            AllData = rules.AllData;
            AllTimes = rules.AllTimes;
            GapFill = rules.GapFill;
            NoGaps = rules.NoGap;
            Sessions = rules.IncludedSessions;
            CacheBar = rules.CacheBar;
        }

        #endregion

        #region Properties

        public Boolean AllData
        {
            get;
            set;
        }

        public Boolean AllTimes
        {
            get;
            set;
        }

        public Boolean GapFill
        {
            get;
            set;
        }

        public Boolean NoGaps
        {
            get;
            set;
        }

        public SelreVel.Core.API.TSC.DataRules.SessionFlags Sessions
        {
            get;
            set;
        }

        public int CacheBar
        {
            get;
            set;
        }

        #endregion
    }
}
