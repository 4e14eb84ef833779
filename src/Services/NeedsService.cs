/*
 * Keeps consumption permits in shared state: for each race, a flag for every need that can be
 * prohibited, keyed by the need's reference good, and one flag per raw food good. On loading, if
 * no permit table exists yet, both tables are built with defaults that depend on whether
 * consumption control is enabled. Queries treat a missing entry as permitted. A prohibition is
 * classed as equal when no other populated race with the same need is allowed it, and as unfair
 * otherwise. Per need name, it also keeps a list of perk names that are applied to villagers and
 * tracked in villager state so they can be removed later.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;

namespace Rendania.Services {
    public class NeedsService : GameService, INeedsService {

        /// <summary>
        /// These read the state on every access, so once the setup methods assign new tables, the
        /// properties return them.
        /// </summary>
        private Dictionary<string, List<string>> Perks => Serviceable.StateService.Effects.villagerPerksForNeeds;
        private Dictionary<string, Dictionary<string, bool>> Permits => Serviceable.StateService.Actors.consumptionPermits;
        private Dictionary<string, bool> RawFoodPermits => Serviceable.StateService.Actors.rawFoodConsumptionPermits;

        protected override IService[] GetDependencies()
            => new IService[] { Serviceable.StateService, Serviceable.RacesService, Serviceable.EffectsService };

        protected override UniTask OnLoading() {
            SetUpInitialPermits();
            return base.OnLoading();
        }

        /// <summary>
        /// Only the need permit table is checked. When it already exists, as in a loaded game, both
        /// tables are left untouched.
        /// </summary>
        private void SetUpInitialPermits() {
            if (Permits != null) return;
            SetUpNeedsPermits();
            SetUpRawFoodPermits();
        }

        private void SetUpNeedsPermits() {
            var committedConsumptions = new Dictionary<string, Dictionary<string, bool>>();

            foreach (var race in Serviceable.RacesService.Races) {
                committedConsumptions.Add(race.Name, new Dictionary<string, bool>());
                foreach (var need in Serviceable.Settings.Needs) {
                    // Whether a need qualifies is decided at setup time. If effects block
                    // consumption control then, no entry is added, and the string lookup later
                    // reports that good as permitted.
                    if (CanBeProhibited(need)) {
                        // Add throws on a duplicate key, so every prohibitable need is expected to
                        // have its own reference good.
                        committedConsumptions[race.Name].Add(need.referenceGood.Name, GetDefaultForNeeds());
                    }
                }
            }

            Serviceable.StateService.Actors.consumptionPermits = committedConsumptions;
        }

        private void SetUpRawFoodPermits() {
            // Goods that are the reference good of some need are excluded, so raw food means each
            // eatable good not tied to a need. The query is deferred and evaluated again for each
            // good checked.
            var complexFood = Serviceable.Settings.Needs
                .Where(n => n.referenceGood != null)
                .Select(n => n.referenceGood);
            Serviceable.StateService.Actors.rawFoodConsumptionPermits = Serviceable.Settings.Goods
                .Where(g => g.eatable && !complexFood.Contains(g))
                .ToDictionary(g => g.Name, g => GetDefaultForRawFood());
        }

        private bool GetDefaultForNeeds() {
            // With consumption control off, because the meta perk is missing or a tutorial is
            // running, everything starts permitted and the client preference is ignored.
            if (!IsConsumptionControlEnabled()) return true;
            return Serviceable.ClientPrefsService.ComplexNeedsDefaultConsumptionPermit.Value;
        }

        private bool GetDefaultForRawFood() {
            if (!IsConsumptionControlEnabled()) return true;
            return Serviceable.ClientPrefsService.RawFoodDefaultConsumptionPermit.Value;
        }

        private bool IsConsumptionControlEnabled()
            => Serviceable.MetaPerksService.IsConsumptionControlEnabled()
                && !Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome);

        public bool IsPermited(RaceModel race, NeedModel need) {
            // A need that can't be prohibited is permitted whatever the stored flag says.
            if (!CanBeProhibited(need)) return true;
            return IsPermited(race.Name, need.referenceGood.Name);
        }

        public bool IsPermited(string race, string good) {
            // Permits[race] throws for a race that wasn't in RacesService when the table was
            // built; only the good may be missing.
            if (!Permits[race].ContainsKey(good)) return true;
            return Permits[race][good];
        }

        public bool IsPermited(string rawFood) {
            if (!RawFoodPermits.ContainsKey(rawFood)) return true;
            return RawFoodPermits[rawFood];
        }

        /// <summary>
        /// A race with no prohibitable needs makes both this and AreAllNeedsProhibited return true.
        /// </summary>
        public bool AreAllNeedsPermited(RaceModel race) {
            foreach (var need in race.needs) {
                if (CanBeProhibited(need) && !IsPermited(race, need))
                    return false;
            }
            return true;
        }

        public bool AreAllNeedsProhibited(RaceModel race) {
            foreach (var need in race.needs) {
                if (CanBeProhibited(need) && IsPermited(race, need))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// All returns true on an empty table, so with no raw food goods both this and
        /// IsAllRawFoodProhibited report true.
        /// </summary>
        public bool IsAllRawFoodPermited()
            => RawFoodPermits.All(pair => pair.Value);

        public bool IsAllRawFoodProhibited()
            => RawFoodPermits.All(pair => !pair.Value);

        /// <summary>
        /// A need counts as prohibited only when it is prohibitable and switched off for this race,
        /// and, if it requires an institution, some built institution has a recipe for it.
        /// </summary>
        private bool IsProhibited(RaceModel race, NeedModel need) {
            if (!CanBeProhibited(need)) return false;
            if (IsPermited(race, need)) return false;
            if (!HasBuildingFor(need)) return false;

            return true;
        }

        /// <summary>
        /// Example: race A is barred from a need that race B shares. If B is permitted but has zero
        /// villagers, B is skipped and A is equally prohibited. If B has villagers and is
        /// permitted, A's prohibition is unfair.
        /// </summary>
        public bool IsEquallyProhibited(RaceModel race, NeedModel need) {
            if (!IsProhibited(race, need)) return false;

            foreach (var others in Serviceable.RacesService.Races) {
                if (others == race) continue;
                if (!others.HasNeed(need)) continue;
                if (!IsPermited(others, need)) continue;
                if (Serviceable.VillagersService.GetRaceAmount(others.Name) <= 0) continue;
                return false;
            }

            return true;
        }

        public bool IsUnfairlyProhibited(RaceModel race, NeedModel need) {
            if (!IsProhibited(race, need)) return false;
            return !IsEquallyProhibited(race, need);
        }

        public bool ShouldFeelEquallyProhibited(RaceModel race, NeedModel need) {
            if (!IsEquallyProhibited(race, need)) return false;
            // Both feeling checks also require at least one unit of the reference good in storage.
            return Serviceable.StorageService.GetStorage()
                .IsAvailable(need.referenceGood.Name, 1);
        }

        public bool ShouldFeelUnfairlyProhibited(RaceModel race, NeedModel need) {
            if (!IsUnfairlyProhibited(race, need)) return false;
            return Serviceable.StorageService.GetStorage()
                .IsAvailable(need.referenceGood.Name, 1);
        }

        public void SetPermision(string rawFood, bool isOn) {
            RawFoodPermits[rawFood] = isOn;
        }

        public void SetPermision(RaceModel race, NeedModel need, bool isOn) {
            // The inner indexer adds the good if it is missing, but the race must already have a
            // table.
            Permits[race.Name][need.referenceGood.Name] = isOn;
        }

        /// <summary>
        /// A need's perk list is created on first use. List.Add lets the same perk be listed twice,
        /// and RemovePerk then drops one occurrence.
        /// </summary>
        public void AddPerk(string need, string perk) {
            if (!Perks.ContainsKey(need))
                AddNeed(need);
            Perks[need].Add(perk);
        }

        public void RemovePerk(string need, string perk) {
            if (!Perks.ContainsKey(need))
                AddNeed(need);
            Perks[need].Remove(perk);
        }

        private void AddNeed(string need)
            => Perks.Add(need, new List<string>());

        public void GrantPerksFor(Villager villager, NeedModel need) {
            // Perks are looked up by the need's own name, while permits use its reference good's
            // name.
            if (!Perks.ContainsKey(need.Name)) return;
            foreach (var perkName in Perks[need.Name]) {
                var perk = Serviceable.Settings.GetVillagerPerk(perkName);
                GrantPerk(villager, perk);
            }
        }

        /// <summary>
        /// Each listed perk that reports IsPerk is removed from the villager before the list is
        /// cleared. Food perks are recorded in the same list by GrantPerk, so they are cleared here
        /// too.
        /// </summary>
        public void ClearNeedsPerksFor(Villager villager) {
            foreach (var perkName in villager.state.perks.needsPerks) {
                var perk = Serviceable.Settings.GetVillagerPerk(perkName);
                if (perk.IsPerk) perk.Remove(villager);
            }
            villager.state.perks.needsPerks.Clear();
        }

        public void GrantPerksForFood(Villager villager) {
            foreach (var perkName in Serviceable.StateService.Effects.villagersFoodPerks) {
                var perk = Serviceable.Settings.GetVillagerPerk(perkName);
                GrantPerk(villager, perk);
            }
        }

        /// <summary>
        /// Every perk is applied, but only those with IsPerk set are recorded, so only those can be
        /// undone by ClearNeedsPerksFor.
        /// </summary>
        private void GrantPerk(Villager villager, VillagerPerkModel perk) {
            perk.Apply(villager);
            if (perk.IsPerk) villager.state.perks.needsPerks.Add(perk.Name);
        }

        /// <summary>
        /// For a prohibitable need the result sums the averaged impacts of the need effect and both
        /// prohibition penalties; otherwise only the need effect counts.
        /// </summary>
        public int GetCurrentResolveImpact(RaceModel race, NeedModel need) {
            if (!CanBeProhibited(need))
                return Serviceable.ResolveService.GetRoundedAverageResolveImpact(race.Name, need.effect);
            else
                return Serviceable.ResolveService.GetRoundedAverageResolveImpact(race.Name, need.effect)
                    + Serviceable.ResolveService.GetRoundedAverageResolveImpact(race.Name, need.equalProhibitionPenalty)
                    + Serviceable.ResolveService.GetRoundedAverageResolveImpact(race.Name, need.unfairProhibitionPenalty);
        }

        public int GetMaxResolveImpact(RaceModel race, NeedModel need) {
            if (!CanBeProhibited(need) || IsPermited(race, need))
                return need.effect.resolve;
            // IsEquallyProhibited also demands a serving institution. So a forbidden need that
            // requires one, with none built, yields the unfair penalty here.
            return Serviceable.NeedsService.IsEquallyProhibited(race, need)
                ? need.equalProhibitionPenalty.resolve
                : need.unfairProhibitionPenalty.resolve;
        }

        private bool CanBeProhibited(NeedModel need) {
            if (!need.canBeProhibited) return false;
            if (Serviceable.EffectsService.IsConsumptionControlBlocked()) return false;
            return true;
        }

        private bool HasBuildingFor(NeedModel need) {
            // Needs without an institution requirement always count as served.
            if (!need.requiresInstitution) return true;
            foreach (var institution in Serviceable.BuildingsService.Institutions.Values) {
                if (institution.HasRecipeFor(need))
                    return true;
            }
            return false;
        }

    }
}
