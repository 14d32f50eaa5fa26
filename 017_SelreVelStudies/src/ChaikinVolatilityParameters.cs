namespace SelreVel.Studies
{
  using SelreVel.ComponentModel;
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// Chaikin Volatility Study Parameters.
  /// </summary>
  [DataContract]
  public class ChaikinVolatilityParameters : StudyParameters
  {
    private int rocPeriod = 10;
    private double averagePeriod = 3;
    private MovingAverageType averageType = MovingAverageType.Exponential;

    /// <summary>
    /// Gets or sets Rate Of Change Period.
    /// </summary>
    [DataMember]
    public int RateOfChangePeriod
    {
      get
      {
        return this.rocPeriod;
      }

      set
      {
        // There is no range check; a value of 0 or less makes every bar with a valid average
        // compare against earlier entries.
        this.rocPeriod = value;
      }
    }

    /// <summary>
    /// Gets or sets Average Period.
    /// </summary>
    [DataMember]
    public double AveragePeriod
    {
      get
      {
        return this.averagePeriod;
      }

      set
      {
        this.averagePeriod = value;
      }
    }

    /// <summary>
    /// Gets or sets Average Type.
    /// </summary>
    [DataMember]
    public MovingAverageType AverageType
    {
      get
      {
        return this.averageType;
      }

      set
      {
        this.averageType = value;
      }
    }

    /// <summary>
    /// Gets the number of data elements a study uses before it can return a valid value.
    /// </summary>
    public override int Delay
    {
      get
      {
        // The rate-of-change period is added on top of the average delay, for example 10 plus the
        // exponential 3-period delay.
        return this.rocPeriod + MovingAverage.CalculateDelay(this.averageType, this.averagePeriod);
      }
    }

    /// <summary>
    /// Gets the string representation of the parameter value, for instances a moving average would return  "20".
    /// </summary>
    /// <returns>String representation of the parameter value</returns>
    public override string GetParamValueLabel()
    {
      return string.Format("{0},{1}", this.RateOfChangePeriod.ToString(), this.AveragePeriod.ToString());
    }
  }
}
