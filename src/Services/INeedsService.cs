/*
 * Manages need permissions and need perks for each race. It grants and clears perks for villagers.
 * It turns a need or a raw food on or off, judges whether a prohibition is equal or unfair, and
 * reports the resolve impact.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;

namespace Rendania.Services
{
    public interface INeedsService : IGameService, IService
    {
        /// <summary>
        /// Perks are attached to a building and a perk, both by name.
        /// </summary>
        void AddPerk(string building, string perk);
        void RemovePerk(string building, string perk);
        void GrantPerksFor(Villager villager, NeedModel need);
        void GrantPerksForFood(Villager villager);
        void ClearNeedsPerksFor(Villager villager);

        /// <summary>
        /// A single string is a raw food name, and the two-string overload takes race and need
        /// names.
        /// </summary>
        bool IsPermited(string rawFood);
        bool IsPermited(RaceModel race, NeedModel need);
        bool IsPermited(string race, string need);
        void SetPermision(RaceModel race, NeedModel need, bool isOn);
        void SetPermision(string rawFood, bool isOn);
        bool IsEquallyProhibited(RaceModel race, NeedModel need);
        bool IsUnfairlyProhibited(RaceModel race, NeedModel need);

        /// <summary>
        /// These Should checks take the same race and need pair as the Is checks above.
        /// </summary>
        bool ShouldFeelEquallyProhibited(RaceModel race, NeedModel need);
        bool ShouldFeelUnfairlyProhibited(RaceModel race, NeedModel need);

        bool AreAllNeedsPermited(RaceModel race);
        bool AreAllNeedsProhibited(RaceModel race);

        bool IsAllRawFoodPermited();
        bool IsAllRawFoodProhibited();

        /// <summary>
        /// Current and maximum resolve impact are both ints for a race and need pair.
        /// </summary>
        int GetCurrentResolveImpact(RaceModel race, NeedModel need);
        int GetMaxResolveImpact(RaceModel race, NeedModel need);
    }
}
