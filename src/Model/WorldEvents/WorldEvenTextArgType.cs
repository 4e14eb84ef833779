/*
 * Lists eight text argument kinds for world events, numbered 0 to 7.
 */
namespace Rendania.Model.WorldEvents
{
  public enum WorldEvenTextArgType
  {
    Amount = 0,
    RawAmount = 1,
    Description = 2,
    Dynamic0 = 3,
    Dynamic1 = 4,
    Dynamic2 = 5,
    Dynamic3 = 6,
    Dynamic4 = 7
  }
}
