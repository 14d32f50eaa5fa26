namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Windows.Media;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents an Aroon Oscillator.
    /// </summary>
    [DataContract]
    public class AroonOscillator : Study
    {
        /// <summary>
        /// Initialize the AroonOscillator Class.
        /// </summary>
        public AroonOscillator()
        {
            this.Parameters = new PeriodParameters(25);

            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Lines.AddRange(
                new[]
                    {
                        new StudyLine(Resources.AroonOsc, 1, ThemeColor.StudyLine2, PlotType.Line),
                        new HorizontalLine(
                            Resources.Zero, 0, ThemeColor.FormSecondaryText, DashStyles.Dash)
                    });

            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.Up;
            this.Lines[0].DownColor = ThemeColor.Dn;
        }

        /// <summary>
        /// The study calculation method invoked when the data is updated.
        /// </summary>
        /// <param name="cache">
        /// An cache containing the current data.
        /// </param>
        public override void Calculate(StudyCache cache)
        {
            // Initialize the local data

            IList<double> up = null;
            IList<double> down = null;
            Aroon.Calculate(cache.HighSeries, cache.LowSeries, ((PeriodParameters)Parameters).Period, ref up, ref down);

            // The oscillator is Up minus Down, which ranges from -100 to 100 given Aroon's 0..100
            // lines.
            this.Line.DataArray = Function.Subtract(up, down);
            // Values above or below zero pick the up or down colour.
            Function.SetDisplayColor(this.Line, true, 0);
        }
    }
}
