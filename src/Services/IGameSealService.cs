/*
 * Declares queries on the world seal: its grid field, its current model and whether it is
 * complete. CompletePart takes a kit state, a kit model and an index, and OnKitCompleted reports
 * finished kits.
 */
using Rendania.Buildings;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public interface IGameSealService : IGameService, IService
    {
        Subject<SealKitState> OnKitCompleted { get; }

        Vector2Int GetSealField();
        WorldSealModel GetCurrentWorldSeal();
        bool IsSealCompleted();
        bool IsSealedBiome();
        void CompletePart(SealKitState state, SealKitModel model, int index);
    }
}
