/*
 * Tracks active perks by name: a perk is added with a hidden flag, removed, looked up by name or
 * by effect model, and has its stacks counted. A sorted list and a change subject expose the
 * current set.
 */
using System.Collections.Generic;
using UnityEngine;
using Rendania.Model.State;
using UniRx;
using Rendania.Model;
using Rendania.Buildings;
using Rendania.Characters.Villagers.Needs;

namespace Rendania.Services
{
    public interface IPerksService : IGameService, IService
    {
        Subject<Unit> OnPerksChanged { get; }
        List<PerkState> SortedPerks { get; }

        void AddPerk(string name, bool hidden);
        void RemovePerk(string name);
        bool HasPerk(string name);
        bool HasPerk(EffectModel model);
        int GetStacks(string name);
    }
}
