/*
 * Two placements for an external keyboard: bottom (0) or top (1).
 */
namespace Rendania.Services
{
  public enum ExternalKeyboardPosition
  {
    Bottom = 0,
    Top = 1
  }
}
