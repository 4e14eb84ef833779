/*
 * Tracks hostility as reactive points and a reactive level, with subjects fired on level up and
 * level down. It holds seasonal effect lists, split into all and current and into simple and
 * conditional. Points change directly or through per-source amounts, and each source can be
 * blocked and released under an owner string.
 */
using System.Collections.Generic;
using UniRx;
using Rendania.Model;
using Rendania.Model.State;

namespace Rendania.Services
{
    public interface IHostilityService : IGameService, IService
    {
        List<SimpleSeasonalEffectModel> AllSimpleEffects { get; }

        List<ConditionalSeasonalEffectModel> AllConditionalEffects { get; }

        List<SimpleSeasonalEffectModel> CurrentSimpleEffects { get; }

        List<ConditionalSeasonalEffectModel> CurrentConditionalEffects { get; }

        ReactiveProperty<int> Points { get; }

        ReactiveProperty<int> Level { get; }

        Subject<int> OnLevelUp { get; }

        Subject<int> OnLevelDown { get; }

        bool IsMaxLevel();

        int GetPointsForNextLevel();

        int GetPointsLeftToNextLevel();

        /// <summary>
        /// Effect hostility is added and removed as int amounts, apart from the per-source calls
        /// below.
        /// </summary>
        void AddEffectHostility(int amount);

        void RemoveEffectHostility(int amount);

        void ChangePoints(int amount);

        float GetMultiplier();

        /// <summary>
        /// Takes a base int amount and returns the amount for the current difficulty, while
        /// GetMultiplier gives the float factor.
        /// </summary>
        int GetAmountForDifficulty(int amount);

        void ChangeSource(HostilitySource source, int change);

        void SetSource(HostilitySource source, int amount);

        /// <summary>
        /// BlockSource and ReleaseSource both take an owner string, so each block carries the name
        /// of whoever set it.
        /// </summary>
        void BlockSource(HostilitySource source, string owner);

        void ReleaseSource(HostilitySource source, string owner);

        int GetSourceAmount(HostilitySource source);

        int GetPointsFor(HostilitySource source);

        int GetPointsForEachSource(HostilitySource source);
    }
}
