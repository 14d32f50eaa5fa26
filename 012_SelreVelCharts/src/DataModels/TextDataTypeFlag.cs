namespace SelreVel.Charts.DataModels
{
  /// <summary>
  /// Whether a text item carries plain data or a signal.
  /// </summary>
  public enum TextDataTypeFlag
  {
    None,
    Signal,
    // Text of an expert advisor study.
    ExpTextData
  }
}
