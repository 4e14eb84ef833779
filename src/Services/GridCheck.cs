/*
 * Bit flags for grid checks, combinable with bitwise OR; None is 0.
 */
using System;

namespace Rendania.Services
{
  [Flags]
  public enum GridCheck
  {
    None = 0,
    Grid = 1,
    GridOnlyOthers = 2,
    Glades = 4,
    Self = 8
  }
}
