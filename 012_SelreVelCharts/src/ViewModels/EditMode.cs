/*
 * Chart interaction modes; None, the zero value, selects no zoom, pan or design.
 */
namespace SelreVel.Charts.ViewModels
{
  public enum EditMode
  {
    None,
    Zoom,
    Pan,
    Design
  }
}
