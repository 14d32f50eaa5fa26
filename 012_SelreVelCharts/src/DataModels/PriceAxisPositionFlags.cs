/*
 * Bit flags for price axis placement; RIGHT and LEFT combine, NONE is zero.
 */
using System;

namespace SelreVel.Charts.DataModels
{
  [Flags]
  public enum PriceAxisPositionFlags
  {
    NONE,
    RIGHT,
    LEFT
  }
}
