namespace SelreVel.Studies
{
  using SelreVel.ComponentModel;
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// Chaikin Oscillator Study Parameters.
  /// </summary>
  [DataContract]
  public class ChaikinOscillatorParameters : StudyParameters
  {
    private MovingAverageType averageType1 = MovingAverageType.Exponential;
    private MovingAverageType averageType2 = MovingAverageType.Exponential;
    private double period1 = 3;
    private double period2 = 10;

    /// <summary>
    /// Gets or sets First Period Moving Average Type.
    /// </summary>
    [DataMember]
    public MovingAverageType AverageType1
    {
      get
      {
        return this.averageType1;
      }

      set
      {
        this.averageType1 = value;
      }
    }

    /// <summary>
    /// Gets or sets Second Period Moving Average Type.
    /// </summary>
    [DataMember]
    public MovingAverageType AverageType2
    {
      get
      {
        return this.averageType2;
      }

      set
      {
        this.averageType2 = value;
      }
    }

    /// <summary>
    /// Gets or sets First Period.
    /// </summary>
    [DataMember]
    public double Period1
    {
      get
      {
        return this.period1;
      }

      set
      {
        this.period1 = value;
      }
    }

    /// <summary>
    /// Gets or sets Second Period.
    /// </summary>
    [DataMember]
    public double Period2
    {
      get
      {
        return this.period2;
      }

      set
      {
        this.period2 = value;
      }
    }

    /// <summary>
    /// Gets the number of data elements a study uses before it can return a valid value.
    /// </summary>
    public override int Delay
    {
      get
      {
        // The oscillator needs the longer of the two average delays, which is 10 bars with the
        // default exponential 3 and 10.
        return Math.Max(MovingAverage.CalculateDelay(this.averageType1, this.period1), MovingAverage.CalculateDelay(this.averageType2, this.period2));
      }
    }

    /// <summary>
    /// Gets the string representation of the parameter value, for instances a moving average would return  "20".
    /// </summary>
    /// <returns>String representation of the parameter value</returns>
    public override string GetParamValueLabel()
    {
      // The label joins both periods, for example "3,10".
      return string.Format("{0},{1}", this.Period1.ToString(), this.Period2.ToString());
    }
  }
}
