namespace SelreVel.Studies
{
  using SelreVel.Core.API.Util;
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// Acceleration Study Parameters.
  /// </summary>
  [DataContract]
  [LocalizationResourceType(typeof(Acceleration))]
  public class AccelerationParameters : StudyParameters
  {
    private int period1 = 10;
    private int period2 = 10;
    private DataSeries price = DataSeries.FirstStudy;

    /// <summary>
    /// Gets or sets Period 1.
    /// </summary>
    [DataMember]
    public int Period1
    {
      get
      {
        return this.period1;
      }

      set
      {
        // Zero or negative values are ignored, and the previous period is kept.
        if (value > 0)
        {
          this.period1 = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets Period 2.
    /// </summary>
    [DataMember]
    public int Period2
    {
      get
      {
        return this.period2;
      }

      set
      {
        if (value > 0)
        {
          this.period2 = value;
        }
      }
    }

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

    /// <summary>
    /// Gets the number of data elements a study uses before it can return a valid value.
    /// </summary>
    public override int Delay
    {
      get
      {
        // Both momentum passes each consume their own period, for example 10 + 10 = 20 bars before
        // a value appears.
        return this.period1 + this.period2;
      }
    }

    /// <summary>
    /// Gets the string representation of the parameter value, for instances a moving average would return  "20".
    /// </summary>
    /// <returns>String representation of the parameter value</returns>
    public override string GetParamValueLabel()
    {
      // The label joins both periods, for example "10,10".
      return string.Format("{0},{1}", this.Period1.ToString(), this.Period2.ToString());
    }
  }
}
