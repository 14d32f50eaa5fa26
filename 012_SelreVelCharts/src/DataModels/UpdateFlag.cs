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
    Clear
  }
}
