/*
 * Turns a custom game request into a fresh MetaConditionsState that becomes the current game
 * conditions. CreateConditions installs the new state, then each SetUp step copies or derives one
 * group of settings into it through the Conditions property. Races are set before initial
 * villagers because the villager fallback reads the chosen races. The map pick and the filler
 * races each use a new Random seeded from the request, so a given seed repeats them. The custom
 * game flag is set last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.Model.State;
using Rendania.Model.State.CustomGames;
using Rendania.Services;
using UnityEngine;

namespace Rendania.WorldMap.ConditionsCreator
{
    public class CustomGameConditionsCreator : Serviceable
    {
        private CustomGameRequest request;

        private MetaConditionsState Conditions
            => MetaStateService.GameConditions;

        private CustomGameConfig Config
            => Settings.customGameConfig;


        public CustomGameConditionsCreator(CustomGameRequest request)
        {
            this.request = request;
        }


        public void CreateConditions()
        {
            MetaStateService.State.gameConditions = new MetaConditionsState();

            SetUpDifficulty();
            SetUpSeed();
            SetUpBiome();
            SetUpMap();
            // Must run before SetUpInitialVillagers, whose fallback reads the races chosen here.
            SetUpRaces();
            SetUpInitialVillagers();
            SetUpModifiers();
            SetUpReputation();
            SetUpSeasonalEffects();
            SetUpEmbarkBonuses();
            SetUpBiomesConfigs();
            SetUpBlight();
            SetUpTradeTowns();

            SetUpSeasons();
            SetAsCustom();
        }

        private void SetUpDifficulty()
        {
            Conditions.difficulty = request.difficulty.Name;
        }


        private void SetUpBiome()
        {
            Conditions.biome = request.biome.Name;
        }

        private void SetUpMap()
        {
            Conditions.map = GetRandomMap();
        }

        private void SetUpSeed()
        {
            Conditions.seed = request.seed;
        }

        private void SetUpRaces()
        {
            Conditions.races = GetAllRaces();
        }


        private void SetUpInitialVillagers()
        {
            // With no requested races, only the first chosen race is used for villagers.
            var requestedRaces = request.races.Count > 0
                ? request.races.SelectNames().ToList()
                : Conditions.races.Take(1).ToList();

            // Villagers cycle through the races by index modulo count, so 7 villagers over A, B
            // and C give A, B, C, A, B, C, A. The list must not be empty when initialVillagers is
            // positive, or the modulo divides by zero.
            for (int i = 0; i < Config.initialVillagers; i++)
            {
                Conditions.initialVillagers.Add(
                    requestedRaces[i % requestedRaces.Count]
                );
            }
        }

        private List<string> GetAllRaces()
        {
            var races = request.races.SelectNames().ToList();
            // Requested races are kept whole, even when there are more of them than gameplayRaces.
            if (races.Count >= Settings.gameplayRaces)
                return races;

            // Fillers are unlocked races not already requested, shuffled with the seeded RNG; with
            // gameplayRaces 3 and a request of [A], the first two shuffled others follow A.
            var others = Settings.Races
                .Where(r => MetaConditionsService.IsUnlocked(r) && !races.Contains(r.Name))
                .ToList()
                .Shuffle(GetRNG())
                .ToList();

            var result = races.Concat(others.Take(Settings.gameplayRaces - races.Count).SelectNames()).ToList();

            return result;
        }


        private void SetUpModifiers()
        {
            // The early and late lists split valid modifiers by isEarly, while effectsToRecord
            // takes both kinds but leaves out difficulty modifiers.
            Conditions.earlyEffects = request.modifiers
                .Where(m => m.isEarly && IsValidModifier(m))
                .Select(m => m.effect)
                .ToList();

            Conditions.lateEffects = request.modifiers
                .Where(m => !m.isEarly && IsValidModifier(m))
                .Select(m => m.effect)
                .ToList();

            Conditions.effectsToRecord = request.modifiers
                .Where(m => IsValidModifier(m) && m.type != ModifierType.Difficulty)
                .Select(m => m.effect)
                .ToList();
        }


        private void SetUpBiomesConfigs()
        {
            Conditions.blueprintsConfig = request.blueprintsConfig;
        }


        private void SetUpReputation()
        {
            Conditions.reputationToWin = request.reputationToWin;
            Conditions.reputationPenaltyToLoose = request.reputationPenaltyToLoose;
            Conditions.reputationPenaltyPerSec = request.reputationPenaltyPerSec;
        }


        private void SetUpSeasons()
        {
            Conditions.drizzleDuration = request.drizzleDuration;
            Conditions.clearanceDuration = request.clearanceDuration;
            Conditions.stormDuration = request.stormDuration;
        }


        private void SetUpSeasonalEffects()
        {
            Conditions.seasonalEffects = request.seasonalEffects;
            Conditions.positiveSeasonalEffectsAmount = request.positiveSeasonalEffectsAmount;
            Conditions.negativeSeasonalEffectsAmount = request.negativeSeasonalEffectsAmount;
        }


        private string GetRandomMap()
            => request.biome.maps.RandomElement(GetRNG()).Name;

        private void SetUpEmbarkBonuses()
        {
            Conditions.embarkEffects = request.embarkEffects.SelectNames().ToList();
            Conditions.embarkGoods = request.embarkGoods.ToList();
        }

        private void SetAsCustom()
        {
            Conditions.isCustomGame = true;
        }


        private void SetUpBlight()
        {
            Conditions.isBlightActive = request.isBlightActive;
            Conditions.blightFootprintRate = request.blightFootprintRate;
            Conditions.blightCorruptionRate = request.blightCorruptionRate;
        }

        private void SetUpTradeTowns()
        {
            Conditions.tradeTowns = request.tradeTowns.Select(ToTradeTownEmbarkState).ToList();
        }

        private TradeTownEmbarkState ToTradeTownEmbarkState(
            CustomGameTradeTownData data
        )
        {
            // A none faction maps to null, so the town name comes from the world field; a real
            // faction supplies its trade town name key and makes the name static.
            var faction = data.faction.IsNone() ? null : Settings.GetFaction(data.faction);
            var fieldState = WorldStateService.GetField(data.field);
            var fieldBiome = Settings.GetBiome(fieldState.biome);

            return new TradeTownEmbarkState()
            {
                faction = data.faction,
                distance = Conditions.worldField.CubicDistanceTo(data.field),
                biome = fieldBiome.Name,
                hasStaticName = faction != null || fieldState.hasStaticName,
                townName = faction != null
                    ? faction.tradeTownName.key
                    : fieldState.name
            };
        }


        /// <summary>
        /// Each call makes a new Random with the same seed, so the map pick and the race shuffle
        /// each start the same sequence and do not consume each other's values.
        /// </summary>
        private System.Random GetRNG()
            => new System.Random(request.seed);


        private bool IsValidModifier(ModifierData m)
        {
            // Difficulty modifiers always pass. World map and daily modifiers are checked against
            // the request's biome, and daily ones also against its races; any other type throws.
            switch (m.type)
            {
                case ModifierType.WorldMap:
                    return IsValidModifier(Settings.GetModifier(m.model));
                case ModifierType.Daily:
                    return IsValidModifier(Settings.GetChallangeModifier(m.model));
                case ModifierType.Difficulty:
                    return true;
                default:
                    throw new NotImplementedException(m.type.ToString());
            }
        }

        private bool IsValidModifier(ModifierModel model)
            => !model.excludeNearBiomes.Contains(GetBiome());

        private bool IsValidModifier(ChallangeModifierModel model)
            => IsValidBiome(model) && IsValidRace(model);

        private bool IsValidBiome(ChallangeModifierModel model)
            => !model.excludeOnBiomes.Contains(GetBiome());

        private bool IsValidRace(ChallangeModifierModel model)
        {
            // A modifier with no required race fits any race selection.
            if (model.requiredRace == null)
            {
                return true;
            }

            return request.races.Contains(model.requiredRace);
        }


        private BiomeModel GetBiome()
            => request.biome;
    }
}
