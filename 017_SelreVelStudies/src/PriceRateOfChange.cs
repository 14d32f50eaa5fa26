/*
 * Plots the percent change of the selected series over a period. The instance Calculate reads the
 * parameters, delegates to the static Calculate, and then applies up and down colouring. The
 * static method measures each valid value against the valid value Period valid samples earlier,
 * skipping NaNs on both ends.
 */
namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using SelreVel.ComponentModel;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;
    using System.Windows.Media;

    [DataContract]
    public class PriceRateOfChange : Study
    {
        public PriceRateOfChange()
        {
            this.Parameters = new PriceRateOfChangeParameters();
            this.DefaultScale = AspenScale.AspenScaleDecimal3;
            this.Lines.AddRange(
                new StudyLine(Resources.Roc, 1, ThemeColor.ColorId16, PlotType.Line),
                new HorizontalLine(Resources.Zero, 0, ThemeColor.ColorId11, System.Windows.Media.DashStyles.Dash));
            this.Lines[0].UseDownColor = true;

            //Default color to Green, if points up, Red down.
            this.Lines[0].Color = ThemeColor.ColorId9;
            this.Lines[0].DownColor = ThemeColor.ColorId13;
        }

        public override void Calculate(StudyCache cache)
        {
            PriceRateOfChangeParameters param = (PriceRateOfChangeParameters)this.Parameters;

            this.Line.DataArray = Calculate(cache.GetDataSeries(this, param.Price), param.Period);

            //Set display color, according the artifact value.
            Function.SetDisplayColor(this.Line, true);
        }

        /// <summary>
        /// Returns null for null input, and otherwise one entry for each input element.
        /// </summary>
        public static IList<double> Calculate(IList<double> input, int period)
        {
            if (input == null)
            {
                return null;
            }

            int count = input.Count;
            List<double> rocResult = new List<double>(count);
            
            // currentCount counts valid values, and previousCount is the trailing cursor into
            // input.
            int currentCount = 0;
            int previousCount = 0;
            for (int i = 0; i < count; i++)
            {
                double currentData = input[i];
                double result;
                if (!double.IsNaN(currentData))
                {
                    // A period of 14 leaves the first 14 valid values as NaN, and the 15th valid
                    // value is compared with the 1st.
                    if (currentCount++ >= period)
                    {
                        //Find a valid data
                        double previousData;
                        // The cursor skips NaNs and cannot pass i, since at least period + 1 valid
                        // values exist up to here.
                        do
                        {
                            previousData = input[previousCount++];
                        } while (double.IsNaN(previousData));

                        //When both valid, calcaute result. And use PERCENT AS THE UNIT. 
                        if (previousData != 0)
                        {
                            // For example, 110 against 100 gives 10, and 90 against 100 gives -10.
                            result = ((currentData - previousData) / previousData) * 100;
                        }
                        else
                        {
                            // A zero base yields NaN instead of an infinite percentage.
                            result = double.NaN;
                        }
                    }
                    else
                    {
                        result = double.NaN;
                    }
                }
                else
                {
                    result = double.NaN;
                }

                rocResult.Add(result);
            }

            return rocResult;
        }
    }
}
