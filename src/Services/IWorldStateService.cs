/*
 * World-map state contract. Fields, cities, modifiers, events and seals are stored in dictionaries
 * keyed by Vector3Int grid position, alongside the world, cycle, cycle effects, cycle conditions
 * and game-result state. Methods generate and save the state and look up or reset fields. Other
 * methods check per position whether an event, modifier or seal is present, returning its state or
 * model.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.WorldMap;
using Rendania.WorldMap.Model;
using UnityEngine;

namespace Rendania.Services {
    public interface IWorldStateService : IMetaService {
        /// <summary>
        /// All five dictionaries share Vector3Int keys, so one position can index each of them.
        /// </summary>
        Dictionary<Vector3Int, WorldFieldState> Fields { get; }
        Dictionary<Vector3Int, WorldCityState> Cities { get; }
        Dictionary<Vector3Int, WorldModifierState> Modifiers { get; }
        Dictionary<Vector3Int, WorldEventState> WorldEvents { get; }
        Dictionary<Vector3Int, WorldSealState> Seals { get; }
        WorldState WorldState { get; }
        CycleState Cycle { get; }
        CycleEffectsState CycleEffects { get; }
        CycleConditionsState CycleConditions { get; }
        GameResultState GameResult { get; }

        void GenerateNewState();
        void SaveState();
        string GetDisplayNameFor(Vector3Int field);
        WorldFieldState GetField(Vector3Int field);
        List<string> GetModifiersInfluencing(Vector3Int cubicPos);
        string GetRandomTownName();
        void ClearCity(Vector3Int any);
        bool IsCity(Vector3Int field);
        void ResetField(WorldFieldState field);
        int CalculateYearsInCycle();
        int GetBonusGamesPerCycle();
        bool HasAnyObject(WorldFieldState field);
        bool IsBlocked(WorldFieldState field);
        bool HasEvent(Vector3Int field);
        WorldEventModel GetEventModel(Vector3Int field);
        WorldEventState GetEvent(Vector3Int field);
        /// <summary>
        /// Events and modifiers each have a plain getter and a separate Revealed getter for the
        /// same position.
        /// </summary>
        WorldEventState GetRevealedEvent(Vector3Int field);
        bool HasModifier(Vector3Int field);
        ModifierModel GetModifierModel(Vector3Int field);
        WorldModifierState GetModifier(Vector3Int field);
        WorldModifierState GetRevealedModifier(Vector3Int field);
        ModifierModel GetRevealedModifierModel(Vector3Int field);
        bool HasSeal(Vector3Int field);
        WorldSealState GetSeal(Vector3Int field);
        WorldSealModel GetSealModel(Vector3Int field);
        WorldSealModel GetNearbySeal(Vector3Int field);
        WorldGenerationModel GetGenerationModel();
    }
}
