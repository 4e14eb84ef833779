/*
 * Fills the shared game-conditions state that a new settlement starts from. Derived creators call
 * these helpers after they replace that state. Blight, reputation and season values are copied
 * from the difficulty and biome configs. Trade towns are picked from world cities near the
 * settlement's field, plus the origin city and unlocked faction districts, up to a set cap.
 * Conditions is read again on each access, so setup must run after the new state is assigned and
 * after worldField is set, because trade town distances are measured from that field.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.WorldMap.Model;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rendania.WorldMap {
public abstract class BaseConditionsCreator : Serviceable {
    protected MetaConditionsState Conditions => MetaStateService.GameConditions;

    protected void SetUpBlight(DifficultyModel difficulty) {
        // Blight counts as active only when the footprint rate is above zero, and both rates are
        // stored either way.
        Conditions.isBlightActive = difficulty.blightFootprintRate > 0;
        Conditions.blightFootprintRate = difficulty.blightFootprintRate;
        Conditions.blightCorruptionRate = difficulty.blightCorruptionRate;
    }

    protected void SetUpReputation(BiomeModel biome, DifficultyModel difficulty) {
        // Reputation thresholds and the blueprints config name come from the biome's entry for the
        // given difficulty.
        var configData = GetBiomeDifficultyData(biome, difficulty);
        Conditions.reputationToWin = configData.reputation.reputationToWin;
        Conditions.reputationPenaltyToLoose = configData.reputation.reputationPenaltyToLoose;
        Conditions.reputationPenaltyPerSec = configData.reputation.reputationPenaltyPerSec;
        Conditions.blueprintsConfig = configData.blueprints.Name;
    }

    protected void SetUpSeasons(BiomeModel biome) {
        Conditions.drizzleDuration = biome.seasons.DrizzleTime;
        Conditions.clearanceDuration = biome.seasons.ClearanceTime;
        Conditions.stormDuration = biome.seasons.StormTime;
    }

    protected void SetUpTradeTowns() =>
        Conditions.tradeTowns = CreateTradeTowns();

    List<TradeTownEmbarkState> CreateTradeTowns() {
        // Candidates leave out the settlement's own field and the origin field and must lie within
        // maxTownDistance. They are sorted nearest first, and at most maxTowns are kept.
        var cities = WorldStateService.Cities.Values
            .Where(IsValidTradeTown)
            .OrderBy(t => GetDistanceToField(t.field))
            .Take(Settings.tradeRoutesConfig.maxTowns)
            .Select(ToRegularTown)
            .ToList();

        // The origin city is added only while slots remain, and it goes to the front. For example,
        // with maxTowns 3 and two nearby cities the list becomes origin, nearest, second.
        if (cities.Count < Settings.tradeRoutesConfig.maxTowns && WorldStateService.Cities.ContainsKey(Vector3Int.zero))
            cities.Insert(0, ToRegularTown(WorldStateService.Cities[Vector3Int.zero]));

        var factions = MetaStateService.Perks.unlockedFactions;
        // Each unlocked faction fills a free slot at index 1, or at 0 when the list is empty. A
        // later faction therefore pushes earlier ones back, and factions beyond the cap are
        // dropped.
        for (int i = 0; i < factions.Count; i++) {
            if (cities.Count < Settings.tradeRoutesConfig.maxTowns)
                cities.Insert(cities.Count > 0 ? 1 : 0, ToFactionDistrict(Settings.GetFaction(factions[i])));
        }

        return cities;
    }

    /// <summary>
    /// The origin is excluded here because it is handled separately after the sorted pick.
    /// </summary>
    bool IsValidTradeTown(WorldCityState city) =>
        city.field != Conditions.worldField
        && city.field != Vector3Int.zero
        && IsCityCloseEnoughForTradeRoute(city.field);

    bool IsCityCloseEnoughForTradeRoute(Vector3Int field) =>
        GetDistanceToField(field) <= Settings.tradeRoutesConfig.maxTownDistance;

    /// <summary>
    /// Hex distance in cube coordinates, measured from the settlement's field.
    /// </summary>
    int GetDistanceToField(Vector3Int field) =>
        field.CubicDistanceTo(Conditions.worldField);

    /// <summary>
    /// Name and biome come from the world field state at the city's coordinates, not from the city
    /// state.
    /// </summary>
    TradeTownEmbarkState ToRegularTown(WorldCityState city) {
        var field = WorldStateService.GetField(city.field);
        return new TradeTownEmbarkState {
            biome = field.biome,
            hasStaticName = field.hasStaticName,
            townName = field.name,
            distance = field.field.CubicDistanceTo(Conditions.worldField)
        };
    }

    /// <summary>
    /// Faction districts use the capital biome, and their distance is the settlement field's
    /// distance to the map center.
    /// </summary>
    TradeTownEmbarkState ToFactionDistrict(FactionModel faction) =>
        new() {
            biome = Settings.capitalBiome.Name,
            hasStaticName = true,
            townName = faction.tradeTownName.key,
            distance = Conditions.worldField.CubicDistanceToCenter(),
            faction = faction.Name
        };

    BiomeDifficultyData GetBiomeDifficultyData(BiomeModel biome, DifficultyModel difficulty) =>
        biome.difficulty.GetDataFor(difficulty);
}
}
