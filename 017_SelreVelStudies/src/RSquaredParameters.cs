using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  The parameter class for the R-Squared study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class RSquaredParameters : StudyParameters
    {
        /// <summary>
        /// Period is kept positive; the setter ignores zero and negative values.
        /// </summary>
        private int period = 14;
        private DataSeries price = DataSeries.FirstStudy;

        /////  <summary>
        /////  Gets or sets the average period used to calculate the Rsquared Index.
        /////  </summary>
        [DataMember(Order = DataOrder.RSquaredIndex)]
        public int Period
        {
            get { return period; }
            set
            {
                if (value > 0)
                {
                    period = value;
                }
            }
        }

        /////  <summary>
        /////  Gets or sets anthe Price Type to use in the RSquared Index calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.RSquaredIndex + 1)]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Warm-up equals one regression window.
        /// </summary>
        public override int Delay
        {
            get { return period; }
        }

        public override string ToString()
        {
            return period.ToString();
        }

        public override string GetParamValueLabel()
        {
            return Period.ToString();
        }
    }
}
