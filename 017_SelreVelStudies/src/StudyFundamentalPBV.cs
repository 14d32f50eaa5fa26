/*
 * Plots the chart symbol's "<symbol>_PBV" fundamental series as a plain line on a two-decimal
 * scale. Watching, change handling and timestamp alignment come from StudyFundamentalData.
 */
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    public class FundamentalPBV : StudyFundamentalData
    {
        #region CONSTRUCTOR
        public FundamentalPBV()
        {
            Parameters = new FundamentalPBVParameters();
            Lines.Add(new StudyLine(Resources.Line, 1, ThemeColors.histogramUp3, PlotType.Line));
            DefaultScale = AspenScale.AspenScaleDecimal2;
        }
        #endregion

        #region PUBLIC OVERIDE
        public override void Calculate(StudyCache cache)
        {
            // BaseCalculation must run first, because it copies the chart symbol that the label
            // read next depends on. A true result skips this pass and keeps the old line.
            bool dataRulesChanged = BaseCalculation(cache);
            string fundamentalID = (Parameters as FundamentalDataParameters).FundamentalLabel;

            if (!dataRulesChanged && DataReady(fundamentalID))
            {
                // Transfers data into study line.
                Line.DataArray = CalculateFundamental(cache, fundamentalID);
            }
        }
        #endregion
    }

    public class FundamentalPBVParameters : FundamentalDataParameters
    {
        #region CONSTRUCTOR
        public FundamentalPBVParameters() : base()
        {
            // The protected field is set directly, bypassing the Suffix setter. Labels come out
            // as, for example, "ABC_PBV".
            suffix = "PBV";
        }
        #endregion
    }
}
