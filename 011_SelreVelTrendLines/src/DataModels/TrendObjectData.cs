/*
 * Data form of one trend object: Type is a numeric ID from TrendModelType, Lines holds one entry
 * per segment in segment order, and Properties may be null when the model had none.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.TrendLines.DataModels
{
    public class TrendObjectData
    {
        public TrendObjectData() 
        {
            this.Lines = new List<TrendLineData>();
            this.Properties = new Dictionary<string, object>();
        }

        public int Type
        {
            get;
            set;
        }

        public IList<TrendLineData> Lines
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public IDictionary<string, object> Properties
        {
            get;
            set;
        }
    }
}
