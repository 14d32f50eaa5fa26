/*
 * Holds the chart symbol and the suffix that fundamental studies join into the label of the
 * instrument they load. Each concrete study's parameters set their own suffix in the constructor.
 */
using SelreVel.Core.API.Instruments;

namespace SelreVel.Studies
{
    public class FundamentalDataParameters : StudyMultipleTSCParameters
    {
        #region FIELD

        protected string symbol;
        protected string suffix = "";
        #endregion

        #region PROPERTIES


        public string Suffix
        {
            get
            {
                return suffix;
            }
            set
            {
                // Only the suffix is uppercased here. Symbol below is stored as given, so the
                // label keeps the case of the chart symbol.
                suffix = value.ToUpper();
            }
        }

        public string Symbol
        {
            get 
            {
                return symbol; 
            }
            set 
            { 
                symbol = value;;
            }
        }

        public string FundamentalLabel
        {
            // Symbol "ABC" with suffix "PE" gives "ABC_PE". A null symbol concatenates as empty,
            // which gives "_PE".
            get {return symbol + "_" + suffix;}
        }
        #endregion
        #region CONSTRUCTOR
        public FundamentalDataParameters() : base() 
        {
            
        }
        #endregion
        #region PUBLIC OVERRIDE
        public override string GetParamValueLabel()
        {
            return "";
        }
        #endregion
    }
}
