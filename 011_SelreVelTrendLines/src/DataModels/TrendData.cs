/*
 * Plain-data container for a set of trend objects; Objects starts empty,
 * TrendViewModel.GetTrendData fills it, and ID is left unset.
 */
using System.Collections.Generic;

namespace SelreVel.TrendLines.DataModels
{
    public class TrendData
    {
        public TrendData() 
        {
            this.Objects = new List<TrendObjectData>();
        }

        public string ID
        {
            get;
            set;
        }

        public IList<TrendObjectData> Objects
        {
            get;
            set;
        }
    }
}
