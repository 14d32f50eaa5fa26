/*
 * Three study command kinds, with INDICATOR as the zero value.
 */
namespace SelreVel.Charts
{
  public enum StudyCommandTypes
  {
    INDICATOR,
    OVERLAY,
    SIGNAL
  }
}
