/*
 * Declares the contract of a game service for map resource deposits. Deposits are found by grid
 * field or by integer id, grouped under string keys in AvailableDeposits, and paired with gatherer
 * hut models in HutsMatrix. Highlight, removal and charge-use events go out through UniRx
 * subjects.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public interface IDepositsService : IGameService, IService
    {
        Subject<GathererHut> OnHighlightRequested { get; }
        Subject<GathererHut> OnUnhiglightRequested { get; }
        Subject<ResourceDeposit> OnDepositRemovalRequested { get; }
        Subject<ResourceDeposit> OnChargeUsed { get; }
        /// <summary>
        /// This is a live mutable Dictionary, so any caller can change its entries without going
        /// through Register or Unregister.
        /// </summary>
        Dictionary<Vector2Int, ResourceDeposit> Deposits { get; }
        Dictionary<string, List<ResourceDeposit>> AvailableDeposits { get; }
        Dictionary<ResourceDepositModel, List<GathererHutModel>> HutsMatrix { get; }

        void Register(ResourceDeposit deposit);
        void Unregister(ResourceDeposit deposit);
        bool HasDeposit(Vector2Int field);
        ResourceDeposit GetDeposit(Vector2Int field);
        bool InDistance(GathererHut hut, ResourceDeposit deposit);
        bool HasDeposit(int id);
        ResourceDeposit GetDeposit(int id);

        void ChangeGlobalPriorityTo(ResourceDeposit deposit, int newValue);
        void ChangePriorityTo(ResourceDeposit deposit, int newValue);
    }
}
