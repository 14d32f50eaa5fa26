namespace SelreVel.Studies
{
  using SelreVel.ComponentModel;
  using SelreVel.Core.API.Price;
  using SelreVel.Windows.Media;
  using System.Runtime.Serialization;

  /// <summary>
  /// Acceleration Study.    
  /// </summary>
  [DataContract]
  [ApplicationCategory("MarketVelocity")]
  [ApplicationCategory("OverboughtOversold")]
  public class Acceleration : Study
  {
    /// <summary>
    /// Initializes a new instance of Acceleration with default settings.
    /// </summary>
    public Acceleration()
    {
      this.Parameters = new AccelerationParameters();
      this.DefaultScale = AspenScale.AspenScaleDecimal2;
      this.Lines.AddRange(new StudyLine[] 
      {
        new StudyLine(SelreVel.Studies.Properties.Resources.Acc, 1, ThemeColor.ThemeColorNumber16, PlotType.Line),
        new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0, ThemeColor.ThemeColorNumber11, System.Windows.Media.DashStyles.Dash),
      });
    }

    /// <summary>
    /// Calculate the study. Study calculates after building the data series based on the study on which it depends and any additional calculation parameters.
    /// </summary>
    /// <param name="cache"><para>Contains the study data required for the calculation of the study.</para></param>
    public override void Calculate(StudyCache cache)
    {
      AccelerationParameters parameters = (AccelerationParameters)this.Parameters;
      // The second momentum is taken over the first momentum series, so the output is a momentum
      // of a momentum.
      var momentum = Momentum.Calculate(cache.GetDataSeries(this, parameters.Price), parameters.Period1);
      // Valid values start only after both periods, which is why Delay is Period1 + Period2.
      this.Line.DataArray = Momentum.Calculate(momentum, parameters.Period2);
    }
  }
}
