using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using SelreVel.Core;
using SelreVel.ComponentModel;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System.Windows;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    ///  RelativeStrengthIndexParameters is the parameter class for the RelativeStrengthIndex study.
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class RelativeStrengthIndexParameters : StudyParameters
    {
        /// <summary>
        /// Period is kept positive: the setter drops zero and negative values, so the default of 14
        /// stays until a positive value arrives.
        /// </summary>
        private int period = 14;
        private DataSeries price = DataSeries.FirstStudy;

        //!/ <summary>
        /////  Gets or sets the average period used to calculate the Relative Strength Index.
        ///// </summary>
        [DataMember(Order = DataOrder.RelativeStrengthIndex)]
        public virtual int Period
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
        /////  Gets or sets anthe Price Type to use in the Relative Strength Index calculation.
        /////  </summary>
        [DataMember(Order = DataOrder.RelativeStrengthIndex + 1)]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        /// <summary>
        /// Warm-up grows with the period, five bars per period plus a fixed fifty; with the default
        /// 14 that is 50 + 70 = 120 bars.
        /// </summary>
        public override int Delay
        {
            get { return 50 + period * 5; }
        }

        /// <summary>
        /// The display text shows only the period, not the price series.
        /// </summary>
        public override string ToString()
        {
            return period.ToString();
        }

        public override String GetParamValueLabel()
        {
            return Period.ToString();
        }
    }
}
