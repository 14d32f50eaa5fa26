namespace SelreVel.Charts.DataModels
{
  /// <summary>
  /// How far a data update reaches, from a full rebuild to clearing.
  /// </summary>
  public enum UpdateFlag
  {
    Full,
    DataUpd,
    DataReplace,
    Clear,
    // Names the chart managers and study engines use. The value is sent to the page as the
    // update's Type, so the first four keep their numbers; a full update of all layers is Full.
    FULL = Full,
    All = Full,
    STUDY = 0x4,
    LAYER = 0x8,
    FULLWITHOUTDATA = 0x10,
    InstrumentChanged = 0x20,
    Panel = 0x40,
    ChartUpdate = 0x80,
    ChartData = 0x100,
    Intraday = 0x200,
    FullImage = 0x400,
    GridLineUpdate = 0x800
  }
}
