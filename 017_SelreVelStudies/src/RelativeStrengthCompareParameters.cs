using System;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /// <summary>
    /// Parameters for relative strength graph
    /// extra data as a new independent instrument is refered as base.
    /// instrument as a master instrument on UI is refered as extra
    /// </summary>
	public class RelativeStrengthCompareParameters : StudyMultipleTSCParameters
	{
		public RelativeStrengthCompareParameters() : base()
		{
            // Starts the exchange symbol equal to the extra symbol.
            base.ExtraAspenSymbol = this.ExtraSymbol;
		}

        #region - Derived SerializationProperties
        string symbol;
        /// <summary>
        /// Gets or sets the Instrment Symbol
        /// </summary>
        [DataMember]
        public string Symbol
        {
            get
            {
                // Never returns null; an unset or empty symbol reads back as "".
                return string.IsNullOrEmpty(this.symbol) ? "" : this.symbol;
            }
            set
            {
                // Stored upper-case, so the comparison with the instrument symbol in Calculate
                // does not differ by case alone.
                this.symbol = value.ToUpper();
            }
        }

        /// <summary>
        /// Get or Set Extra Extra Symbol
        /// </summary>
        [DataMember]
        public string BaseSymbol
        {
            get
            {
                return this.ExtraSymbol;
            }
            set
            {
                this.ExtraSymbol = value;
            }
        }
        
        /// <summary>
        /// Get or Set Extra Extra Symbol
        /// </summary>
        [DataMember]
        public string BaseExchangeSymbol
        {
            get
            {
                return this.ExtraAspenSymbol;
            }
            set
            {
                this.ExtraAspenSymbol = value;
            }
        }

		#endregion - Serialization Properties

		#region - Methods

		public override string GetParamValueLabel()
		{
			// The label shows the base instrument's exchange symbol.
			return this.BaseExchangeSymbol;
		}

		#endregion - Methods
	}
}
