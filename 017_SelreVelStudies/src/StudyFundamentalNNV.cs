/*
 * Plots the chart symbol's "<symbol>_NNV" fundamental series as a histogram with up and down theme
 * colors on a two-decimal scale. Watching, change handling and timestamp alignment come from
 * StudyFundamentalData.
 */
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    public class FundamentalNNV : StudyFundamentalData
    {
        #region CONSTRUCTOR
        public FundamentalNNV()
        {
            Parameters = new FundamentalNNVParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;

            Lines.Add(new StudyLine(Resources.Line, 1, ThemeColors.histogramUp3, PlotType.Histogram));

            // Enable down color.
            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColors.histogramUp3;
            Lines[0].DownColor = ThemeColors.histogramDown3;
        }
        #endregion

        #region PUBLIC OVERIDE
        public override void Calculate( StudyCache cache )
        {
            // BaseCalculation must run first, because it copies the chart symbol that the label
            // read next depends on. A true result skips this pass and keeps the old line.
            bool dataRulesChanged = BaseCalculation(cache);
            string fundamentalID = (Parameters as FundamentalDataParameters).FundamentalLabel;

            if (!dataRulesChanged && DataReady(fundamentalID ))
            {
                // Transfers data into study line.
                Line.DataArray = CalculateFundamental(cache, fundamentalID);

                // Coloring runs only when CalculateFundamental returned a series. A null result,
                // from missing series or a caught error, skips it.
                if (Line.DataArray != null)
                {
                    Function.SetDisplayColor(Line, true, 0);
                }
            }
        }
        #endregion
    }

    public class FundamentalNNVParameters : FundamentalDataParameters
    {
        #region CONSTRUCTOR
        public FundamentalNNVParameters() : base()
        {
            // The protected field is set directly, so labels come out as, for example, "ABC_NNV".
            suffix = "NNV";
        }
        #endregion
    }
}
