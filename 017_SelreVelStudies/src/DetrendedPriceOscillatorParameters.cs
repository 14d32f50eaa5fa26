/*
 * Holds the settings of a detrended price oscillator: a look-back period that is kept positive,
 * the price series to read, and a warm-up delay derived from the period.
 */
using System.Runtime.Serialization;


namespace SelreVel.Studies
{
    [DataContract]
    public class DetrendedPriceOscillatorParameters : StudyParameters
    {
        [DataMember]
        public int Period
        {
            get { return period; }
            // Values of zero or below are ignored, so the period keeps its previous value.
            set
            {
                if (value > 0)
                {
                    period = value;
                }
            }
        }

        [DataMember]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        public override int Delay
        {
            // With the default of 20 this is 20 + 10 + 1 = 31 bars. Integer division drops the
            // half bar for odd periods.
            get { return period + period / 2 + 1; }
        }

        public override string ToString()
        {
            return period.ToString();
        }

        public override string GetParamValueLabel()
        { 
            return this.Period.ToString();
        }

        private int period = 20;
        private DataSeries price = DataSeries.FirstStudy;
    }
}
