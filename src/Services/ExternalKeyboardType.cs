/*
 * Three external keyboard kinds: numeric, single line, or full.
 */
namespace Rendania.Services
{
  public enum ExternalKeyboardType
  {
    Numeric = 0,
    OneLine = 1,
    Full = 2
  }
}
