namespace SelreVel.Studies
{
  using SelreVel.ComponentModel;
  using SelreVel.Core.API.Price;
  using SelreVel.Windows.Media;
  using System.Runtime.Serialization;

  /// <summary>
  /// Average Balance Volume Study.
  /// </summary>
  [DataContract]
  public class AverageBalanceVolume : Study
  {
    /// <summary>
    /// Initializes a new instance of AverageBalanceVolume with default settings.
    /// </summary>
    public AverageBalanceVolume() 
    {
      this.Parameters = new PeriodParameters(10); // default period 10
      this.DefaultScale = AspenScale.AspenScaleInteger;
      this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Abv, 1, ThemeColor.ThemeColorNumber16, PlotType.Line));
    }

    /// <summary>
    /// Calculate the study. Study calculates after building the data series based on the study on which it depends and any additional calculation parameters.
    /// </summary>
    /// <param name="cache"><para>Contains the study data required for the calculation of the study.</para></param>
    public override void Calculate(StudyCache cache)
    {
      PeriodParameters parameters = (PeriodParameters)this.Parameters;
      // This is a simple moving average of the cache's on-balance volume series.
      this.Line.DataArray = MovingAverage.CalculateMovingAverage(cache.OnBalanceVolumeSeries, MovingAverageType.Simple, parameters.Period, parameters.Delay, parameters.GapFill);
    }
  }
}
