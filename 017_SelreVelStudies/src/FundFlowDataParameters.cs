/*
 * Holds the symbol and suffix that a fund-flow study joins into the name of the instrument it
 * loads. Both are uppercased, and each setter keeps the value held before its last change so that
 * StudyFundFlowData.ResetExtraSymbol can restore it.
 */
using System;

using SelreVel.Core.API.Instruments;

namespace SelreVel.Studies
{
    public class FundFlowDataParameters : StudyMultipleTSCParameters
    {
        #region FIELD

        protected string symbol;
        protected string suffix = "";

        private string prevSymbol;
        private string prevSuffix;
        #endregion

        #region PROPERTIES
        public string Symbol
        {
            get 
            {
                return symbol;
            }
            set 
            {
                // When a non-empty symbol is already held it moves to PrevSymbol, even if the new
                // value is the same. A null value throws from ToUpper.
                if (!String.IsNullOrEmpty(symbol))
                {
                    prevSymbol = symbol;
                }
                symbol = value.ToUpper(); 
            }
        }

        public string Suffix
        {
            get
            {
                return suffix;
            }
            set
            {
                // Suffix starts empty, so its first assignment leaves PrevSuffix null.
                if (!String.IsNullOrEmpty(suffix))
                {
                    prevSuffix = suffix;
                }
                suffix = value.ToUpper();
            }
        }

        public string PrevSymbol
        {
            get
            {
                return prevSymbol;
            }
        }

        public string PrevSuffix
        {
            get
            {
                return prevSuffix;
            }
        }

        public string FundFlowSymbol
        {
            // The two parts are joined with no separator, so Symbol "abc" and Suffix "x" give
            // "ABCX".
            get {return symbol + suffix;}
        }
        #endregion
        #region CONSTRUCTOR
        public FundFlowDataParameters() : base() 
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
