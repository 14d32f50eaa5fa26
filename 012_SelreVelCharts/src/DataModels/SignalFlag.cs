namespace SelreVel.Charts.DataModels
{
  /// <summary>
  /// None is the default value, meaning no signal.
  /// </summary>
  public enum SignalFlag
  {
    None,
    Up,
    Down,
    Neutral,
    // A centred study text carries no direction.
    Center = Neutral
  }
}
