using System.Runtime.Serialization;
using SelreVel.Core.API.Util;


namespace SelreVel.Studies
{
     /// <summary>
     /// Represents the Time and Sale's parameters.
     /// </summary>
    [DataContract]
    public class TimeAndSalesParameters : StudyParameters
    {
        /// <summary>
        /// All bits set selects every bate flag by default.
        /// </summary>
        private AspenBate.BateFilter filter = (AspenBate.BateFilter) ~0;

        /// <summary>
        /// Constructs an instance of the Parameters class.
        /// </summary>
        public TimeAndSalesParameters()
        {
        }

        /// <summary>
        /// Specifies what bates to filter out.
        /// </summary>
        [DataMember]
        public AspenBate.BateFilter Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public override string GetParamValueLabel()
        {
            // Empty label, because this study shows no parameter values.
            return "";
        }
    }
}
