/*
 * Draws one histogram line of fund-flow values for a symbol and suffix pair. FundFlowForeign
 * builds the line with separate up and down colours. Its Calculate always runs the base
 * calculation first, and fills the line from CalculateFundFlow only when that call returns false
 * and FirstInstUpdate is set. FundFlowForeignParameters carries the symbol and suffix, and each
 * derived study is the same calculation with a different pair. A base constructor runs before the
 * derived one, so each derived study replaces the parameter object that FundFlowForeign created.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    public class FundFlowForeign : StudyFundFlowData
    {
        public FundFlowForeign()
        {
            this.Parameters = new FundFlowForeignParameters();
            this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Line, 1, ThemeColor.InstrumentDefault, PlotType.Histogram));
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.InstrumentDefault;
            this.Lines[0].DownColor = ThemeColor.InstrumentDefaultDown;
        }

        public override void Calculate(StudyCache cache)
        {
            // When this returns true the method does nothing more, so the line keeps whatever data
            // it already held.
            bool processed = base.BaseCalculation(cache);
            FundFlowForeignParameters parameters = (this.Parameters as FundFlowForeignParameters);

            if (!processed && FirstInstUpdate != null)
            {
                this.Line.DataArray = this.CalculateFundFlow(cache, parameters.FundFlowSymbol);
                // CalculateFundFlow may return null, so colouring is applied only when there is an
                // array.
                if (this.Line.DataArray != null)
                {
                    Function.SetDisplayColor(this.Line, true, 0);
                }
            }
        }
    }

    public class FundFlowForeignParameters : FundFlowDataParameters
    {
        public FundFlowForeignParameters() : base() 
        {
            // The parameterless form is the one FundFlowForeign itself uses, with symbol SET and
            // suffix VFN.
            symbol = "SET";
            suffix = "VFN";
        }
        public FundFlowForeignParameters(string setSuffix) : base()
        {
            symbol = "SET";
            suffix = setSuffix;
        }
        public FundFlowForeignParameters(string setSymbol, string setSuffix) : base()
        {
            symbol = setSymbol;
            suffix = setSuffix;
        }        
    }

    public class FundFlowInstitution : FundFlowForeign
    {
        public FundFlowInstitution()
        {
            // Only the suffix changes here; the symbol stays SET from the one-argument
            // constructor.
            this.Parameters = new FundFlowForeignParameters("VIN");
        }
    }

    public class FundFlowProprietary : FundFlowForeign
    {
        public FundFlowProprietary()
        {
            this.Parameters = new FundFlowForeignParameters("VPN");
        }
    }

    public class FundFlowIndividual : FundFlowForeign
    {
        public FundFlowIndividual()
        {
            this.Parameters = new FundFlowForeignParameters("VCN");
        }
    }

    public class FundFlowForeignTFEX : FundFlowForeign
    {
        public FundFlowForeignTFEX()
        {
            this.Parameters = new FundFlowForeignParameters("S50", "CFN");
        }
    }

    public class FundFlowInstitutionTFEX : FundFlowForeign
    {
        public FundFlowInstitutionTFEX()
        {
            this.Parameters = new FundFlowForeignParameters("S50", "CIN");
        }
    }

    public class FundFlowIndividualTFEX : FundFlowForeign
    {
        public FundFlowIndividualTFEX()
        {
            this.Parameters = new FundFlowForeignParameters("S50", "CCN");
        }
    }
}
