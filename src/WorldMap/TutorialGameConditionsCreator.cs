/*
 * Builds the conditions for the tutorial from a single config. It replaces the state, then sets
 * races, goods, field, rewards, reputation, blight and seasons. It also gives the target world
 * field a fixed name and flags the game as a tutorial. Difficulty is always the first entry in the
 * biome's difficulty list, and this path sets no trade towns, modifiers or embark bonuses.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;

namespace Rendania.WorldMap {
public class TutorialGameConditionsCreator : BaseConditionsCreator {
    public void CreateConditions(TutorialGameConfig config) {
        // Assigned first because every following step writes through Conditions.
        MetaStateService.State.gameConditions = new MetaConditionsState();
        SetUpRaces();
        SetUpDifficulty(config.biome);
        SetUpGoods(config.goods);
        SetUpField(config.biome, config.field, config.seed);
        SetUpRewards(config.currencyRewards);
        SetUpName(config.field, config.townName.key);
        SetUpReputation(config.biome, GetDifficulty(config.biome));
        SetUpBlight(GetDifficulty(config.biome));
        SetAsTutorial();
        SetUpSeasons(config.biome);
    }

    void SetUpGoods(GoodRef[] goods) {
        Conditions.embarkGoods = goods
            .Select(g => g.ToGood())
            .ToList();
    }

    void SetUpRaces() {
        // Essential races are taken in settings order, capped at gameplayRaces. Each race then
        // gets three starting villagers, so two races A and B give A, A, A, B, B, B.
        Conditions.races = Settings.Races
            .Where(r => r.isEssential)
            .Take(Settings.gameplayRaces)
            .Select(r => r.Name)
            .ToList();
        foreach (var race in Conditions.races)
            for (int i = 0; i < 3; i++)
                Conditions.initialVillagers.Add(race);
    }

    void SetUpDifficulty(BiomeModel biome) {
        Conditions.difficulty = GetDifficulty(biome).Name;
    }

    static DifficultyModel GetDifficulty(BiomeModel biome) {
        // The tutorial always uses the first difficulty listed for the biome.
        return biome.difficulty.difficultiesData.First().difficulty;
    }

    void SetUpField(BiomeModel biome, Vector3Int field, int seed) {
        Conditions.worldField = field;
        Conditions.biome = biome.Name;
        // The biome's first map is used, with no random pick.
        Conditions.map = biome.maps.First().Name;
        Conditions.seed = seed;
    }

    void SetUpRewards(MetaCurrencyRef[] rewards) => Conditions.rewards = rewards
        .Select(r => r.ToCurrency())
        .ToList();

    public void SetUpName(Vector3Int field, string nameKey) {
        // The origin field is left unnamed. Any other field is marked as having a static name,
        // which is set to the given key.
        if (field == Vector3Int.zero)
            return;

        GetFieldState(field).hasStaticName = true;
        GetFieldState(field).name = nameKey;
    }

    WorldFieldState GetFieldState(Vector3Int field) => WorldStateService.Fields[field];

    void SetAsTutorial() {
        Conditions.isTutorial = true;
    }
}
}
