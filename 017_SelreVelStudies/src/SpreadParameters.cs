/*
 * Maps the spread study's settings onto the inherited extra-symbol fields. BaseSymbol reads and
 * writes ExtraSymbol, and BaseExchangeSymbol reads and writes ExtraAspenSymbol. The label shows
 * BaseExchangeSymbol.
 */
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    public class SpreadParameters : StudyMultipleTSCParameters
    {
        private string symbol;
        private bool percentage;

        public SpreadParameters()
        {
            // Starts the two inherited symbol fields out equal.
            this.ExtraAspenSymbol = this.ExtraSymbol;
        }

        [DataMember]
        public string Symbol
        {
            get
            {
                return (!string.IsNullOrEmpty(symbol)) ? symbol : "";
            }
            set
            {
                // Stored upper-cased, and a null value throws on ToUpper; the getter turns a null
                // or empty value into an empty string.
                this.symbol = value.ToUpper();
            }
        }

        [DataMember]
        public string BaseSymbol
        {
            get
            {
                return ExtraSymbol;
            }
            set
            {
                ExtraSymbol = value;
            }
        }

        [DataMember]
        public bool Percentage { get { return percentage; } set { percentage = value; } }

        [DataMember]
        public string BaseExchangeSymbol
        {
            get
            {
                return ExtraAspenSymbol;
            }
            set
            {
                ExtraAspenSymbol = value;
            }
        }

        public override string GetParamValueLabel()
        {
            return BaseExchangeSymbol;
        }
    }
}
