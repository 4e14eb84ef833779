/*
 * Queries glades on the map grid. Callers look a glade up by field position and then classify it:
 * initial or not, dangerous, forbidden, its danger level and its distance to origin. Two streams
 * announce each field made accessible and each glade revealed.
 */
using Rendania.Buildings;
using Rendania.Model.State;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Services
{
    public interface IGladesService : IGameService, IService
    {
        IObservable<Vector2Int> OnFieldMadeAccessible { get; }
        IObservable<GladeState> OnGladeRevealed { get; }
        List<GladeState> Glades { get; }

        GladeState GetGlade(Vector2Int pos);
        bool IsGlade(Vector2Int pos);

        bool IsInitialGlade(GladeState glade);
        bool IsNotInitialGlade(GladeState glade);
        bool IsDangerous(GladeState glade);
        bool IsForbidden(GladeState glade);

        DangerLevel GetDangerLevel(GladeState glade);

        float GetDistanceToOrigin(GladeState glade);

        Vector2Int GetFieldInTheMiddle(GladeState glade);

        /// <summary>
        /// Overload that takes any set of field positions, so a middle field can be found without a
        /// GladeState.
        /// </summary>
        Vector2Int GetFieldInTheMiddle(IEnumerable<Vector2Int> fields);

        string GetDebugGladeName(Vector2Int pos);
    }
}
