namespace SelreVel.Studies
{
  using SelreVel.Core.API.Price;
  using SelreVel.Windows;
  using System.Runtime.Serialization;
  using System.Windows.Media;
  using SelreVel.Windows.Media;

  /// <summary>
  /// Candle Chart Study.
  /// </summary>
  [DataContract]
  [Primitive(true)]
  public class CandleStudy : Study
  {
    /// <summary>
    /// These indices must match the order in which the constructor adds the four lines; the High,
    /// Low, Open and Close properties read Lines through them.
    /// </summary>
    private static int OPEN = 0;
    private static int HIGH = 1;
    private static int LOW = 2;
    private static int CLOSE = 3;

    /// <summary>
    /// Initializes a new instance of the CandleStudy class.
    /// </summary>
    public CandleStudy()
    {
      // Order is open, high, low, close, matching the index fields above; reordering here without
      // changing them swaps the lines.
      this.Lines.AddRange(new StudyLine[] 
      {
        new StudyLine(SelreVel.Studies.Properties.Resources.Open, 1, ThemeColor.ThemeColorNumber12, PlotType.Candlesticks),
        new StudyLine(SelreVel.Studies.Properties.Resources.High, 1, ThemeColor.ThemeColorNumber16, PlotType.Candlesticks),
        new StudyLine(SelreVel.Studies.Properties.Resources.Low, 1, ThemeColor.ThemeColorNumber16, PlotType.Candlesticks),
        new StudyLine(SelreVel.Studies.Properties.Resources.Close, 1, ThemeColor.ThemeColorNumber13, PlotType.Candlesticks),
      });

      // Only the label of the close line changes; its name and data are unchanged.
      this.Close.CurrentLabel = SelreVel.Studies.Properties.Resources.Last;
    }

    #region Overrides

    /// <summary>
    /// Gets Bar Pitch.
    /// </summary>
    public override int BarPitch
    {
      get
      {
        return 7;
      }
    }

    /// <summary>
    /// Gets Line.
    /// </summary>
    public override StudyLine Line
    {
      get
      {
        return this.Close;
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the high line.
    /// </summary>
    public StudyLine High
    {
      get
      {
        return this.Lines[HIGH];
      }
    }

    /// <summary>
    /// Gets the low line.
    /// </summary>
    public StudyLine Low
    {
      get
      {
        return this.Lines[LOW];
      }
    }

    /// <summary>
    /// Gets the open line.
    /// </summary>
    public StudyLine Open
    {
      get
      {
        return this.Lines[OPEN];
      }
    }

    /// <summary>
    /// Gets the close line.
    /// </summary>
    public StudyLine Close
    {
      get
      {
        return this.Lines[CLOSE];
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to draw the body (open/close).
    /// </summary>
    [IgnoreDataMember]
    public bool DrawBody
    {
      get
      {
        // Body counts as drawn if either the open or the close line is still a candlestick plot.
        return Open.IsCandlesticks || Close.IsCandlesticks;
      }

      set
      {
        // Setting body visibility switches both the open and close lines together, so they never
        // disagree after this setter.
        Open.PlotType = Close.PlotType = value ? PlotType.Candlesticks : PlotType.NotDrawn;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether or not to draw the candle shadow (high/low).
    /// </summary>
    [IgnoreDataMember]
    public bool DrawShadow
    {
      get
      {
        // Shadow counts as drawn if either the high or the low line is still a candlestick plot.
        return High.IsCandlesticks || Low.IsCandlesticks;
      }

      set
      {
        High.PlotType = Low.PlotType = value ? PlotType.Candlesticks : PlotType.NotDrawn;
      }
    }

    /// <summary>
    /// Gets or sets the candle shadow color.
    /// </summary>
    [IgnoreDataMember]
    public ThemeColor ShadowColor
    {
      get
      {
        return High.Color;
      }

      set
      {
        // The getter reads only High, so the shadow color stays consistent only because both lines
        // are set here together.
        High.Color = Low.Color = value;
      }
    }

    /// <summary>
    /// Gets or sets the candle up color.
    /// </summary>
    [IgnoreDataMember]
    public ThemeColor UpColor
    {
      get
      {
        // The up color is stored on the open line's color.
        return Open.Color;
      }

      set
      {
        Open.Color = value;
      }
    }

    /// <summary>
    /// Gets or sets the candle down color.
    /// </summary>
    [IgnoreDataMember]
    public ThemeColor DownColor
    {
      get
      {
        // The down color is stored on the close line's color.
        return Close.Color;
      }

      set
      {
        Close.Color = value;
      }
    }

    #endregion

    /// <summary>
    /// Calculate the study.
    /// </summary>
    /// <param name="cache">Study data.</param>
    public override void Calculate(StudyCache cache)
    {
      // set up the lines
      this.High.DataArray = cache.HighSeries;
      // The lines share the cache's series directly; nothing is computed here.
      this.Low.DataArray = cache.LowSeries;
      this.Open.DataArray = cache.OpenSeries;
      this.Close.DataArray = cache.CloseSeries;
    }

  }
}
