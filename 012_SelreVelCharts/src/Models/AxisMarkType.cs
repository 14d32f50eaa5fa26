/*
 * Combinable axis mark bits; each member is a separate power of two.
 */
using System;

namespace SelreVel.Charts.Models
{
  [Flags]
  public enum AxisMarkType
  {
    Minor = 1,
    Major = 2,
    Grid = 4,
    Arrow = 8
  }
}
