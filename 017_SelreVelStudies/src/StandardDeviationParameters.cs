using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Parameters for the Standard Deviation study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class StandardDeviationParameters : StudyParameters
    {
        private int period = 5;
        private DataSeries price = DataSeries.FirstStudy;

        /////  <summary>
        /////  Gets or sets the average period used to calculate the Standard Deviation study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.StandardDeviation)]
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
        /////  Gets or sets the Price Type to use in the Standard Deviation study calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.StandardDeviation + 1)]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        public override int Delay
        {
            // Warm-up is one window.
            get { return period; }
        }

        public override string ToString()
        {
            return period.ToString();
        }

        public override string GetParamValueLabel()
        {
            // The label is empty, so the period is not shown.
            return "";
        }
    }
}
