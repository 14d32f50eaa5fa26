/*
 * Combinable study kind bits; Indicator is zero, meaning no bit set.
 */
using System;

namespace SelreVel.Charts.DataModels
{
  [Flags]
  public enum StudyFlags
  {
    Indicator = 0,
    Primitive = 1,
    Overlay = 2
  }
}
