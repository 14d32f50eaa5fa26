/*
 * Combinable study type bits; Normal is zero, meaning no bit set.
 */
using System;

namespace SelreVel.Charts.DataModels
{
  [Flags]
  public enum StudyTypeFlags
  {
    Normal = 0,
    ExpertAdvisor = 1,
    SubStudy = 2
  }
}
