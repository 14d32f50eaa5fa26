namespace SelreVel.Studies
{
  using SelreVel.ComponentModel;
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// Bomar Study Parameters.
  /// </summary>
  [DataContract]
  public class BomarParameters : StudyParameters
  {
    private DataSeries price = DataSeries.FirstStudy;
    private double averagePeriod = 21;
    private MovingAverageType averageType;
    private double vltyPeriod = 21;
    private MovingAverageType vltyType;
    private int depth = 250;
    private double percent = 85.0D;
    private double mux = 1.0D;

    /// <summary>
    /// Gets or sets Price.
    /// </summary>
    [DataMember]
    public DataSeries Price
    {
      get
      {
        return this.price;
      }

      set
      {
        this.price = value;
      }
    }

    #region Average Parameters
    /// <summary>
    /// Gets or sets the average filter.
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
    /// Gets or sets the average type.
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

    #endregion

    #region Volatility Parameters

    /// <summary>
    /// Gets or sets the volatility filter.
    /// </summary>
    [DataMember]
    public double VolatilityPeriod
    {
      get
      {
        return this.vltyPeriod;
      }

      set
      {
        this.vltyPeriod = value;
      }
    }

    /// <summary>
    /// Gets or sets the volatility moving average type.
    /// </summary>
    [DataMember]
    public MovingAverageType VolatilityType
    {
      get
      {
        return this.vltyType;
      }

      set
      {
        this.vltyType = value;
      }
    }

    #endregion

    /// <summary>
    /// Gets or sets amount of data to sample to compute volatility.
    /// </summary>
    [DataMember]
    public int Depth
    {
      get
      {
        return this.depth;
      }

      set
      {
        // A stored depth of 0 is reset to 250 before the new value is checked, so a rejected value
        // still leaves a usable depth.
        if (this.depth == 0)
        {
          this.depth = 250;
        }

        // Values below 2 are ignored.
        if (value >= 2)
        {
          this.depth = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets A percentage of the depth of data to be used to define topline and bottomline of bands. Specifically, a percent of 75(%) means that 75% of the values in the data set lie within the bands.
    /// </summary>
    [DataMember]
    public double Percent
    {
      get
      {
        return this.percent;
      }

      set
      {
        // Values outside 1 to 100 are ignored and the previous percent is kept.
        if (value >= 1.0D && value <= 100.0D)
        {
          this.percent = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the Multiplier.
    /// </summary>
    [DataMember]
    public double Multiplier
    {
      get
      {
        return this.mux;
      }

      set
      {
        // Values outside 0.1 to 10 are ignored.
        if (value >= 0.1D && value <= 10.0D)
        {
          this.mux = value;
        }
      }
    }

    /// <summary>
    /// Gets the number of data elements a study uses before it can return a valid value.
    /// </summary>
    public override int Delay
    {
      get
      {
        // The longer of the two average delays is added to the sample depth.
        int delay = Math.Max(MovingAverage.CalculateDelay(this.averageType, this.averagePeriod), MovingAverage.CalculateDelay(this.vltyType, this.vltyPeriod)) + this.depth;
        // This adds 2.5% headroom; with defaults that give a delay of 271, the result is 271 + 6 =
        // 277.
        return delay + delay / 40;
      }
    }

    /// <summary>
    /// Gets the string representation of the parameter value, for instances a moving average would return  "20".
    /// </summary>
    /// <returns>String representation of the parameter value</returns>
    public override string GetParamValueLabel()
    {
      // Only the average period appears in the label.
      return this.AveragePeriod.ToString();
    }
  }
}
