namespace SelreVel.Studies
{
  using SelreVel.Core.API.Price;
  using SelreVel.Windows.Media;
  using System.Runtime.Serialization;

  /// <summary>
  /// Chaikin Oscillator Study.
  /// </summary>
  [DataContract]
  public class ChaikinOscillator : Study
  {
    /// <summary>
    /// Initializes a new instance of ChaikinOscillator with default settings.
    /// </summary>

    public ChaikinOscillator() 
    {
      this.Parameters = new ChaikinOscillatorParameters();
      this.DefaultScale = AspenScale.AspenScaleInteger;
      this.Lines.AddRange(new StudyLine[] 
      {
        new StudyLine(SelreVel.Studies.Properties.Resources.CO, 1, ThemeColor.ThemeColorNumber16, PlotType.Line),
        new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, ThemeColor.ThemeColorNumber11, System.Windows.Media.DashStyles.Dash)
      });

      this.Lines[0].UseDownColor = true;
      this.Lines[0].Color = ThemeColor.ThemeColorNumber9;
      this.Lines[0].DownColor = ThemeColor.ThemeColorNumber13;
    }

    #region API 

    /// <summary>
    /// Calculate the study. Study calculates after building the data series based on the study on which it depends and any additional calculation parameters.
    /// </summary>
    /// <param name="cache">Contains the study data required for the calculation of the study.</param>
    public override void Calculate(StudyCache cache)
    {
      ChaikinOscillatorParameters parameters = (ChaikinOscillatorParameters)this.Parameters;
      var chaikinAccumulation = AccumulationDistribution.Calculate(cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, cache.VolumeSeries);
      // The same accumulation series is passed as both inputs, so the oscillator compares its two
      // averages of one series.
      this.Line.DataArray = MovingAverageOscillator.Calculate(chaikinAccumulation, chaikinAccumulation, parameters.AverageType1, parameters.AverageType2, parameters.Period1, parameters.Period2, parameters.Delay, parameters.GapFill);
      Function.SetDisplayColor(this.Line, true, 0);
    }

    #endregion
  }
}
