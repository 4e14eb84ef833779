/*
 * Enumerates hostility sources with explicit integer values; gaps such as 60 name no member.
 */
namespace Rendania.Model.State
{
  public enum HostilitySource
  {
    None = 0,
    Year = 10,
    Glade = 20,
    DangerousGlade = 30,
    ForbiddenGlade = 40,
    Villager = 50,
    Woodcutter = 70,
    BurningHearth = 80,
    ReputationPenalty = 90,
    NaturalResourceRemoved = 100,
    EffectsNegative = 1000,
    EffectsPositive = 1001
  }
}
