/*
 * Declares saving and loading of GameState. SaveState and LoadState are awaitable UniTasks,
 * ForceSaveState returns nothing to await, and IsSaving is a reactive flag.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services
{
    public interface IGameSaveService : IMetaService, IService
    {
        ReactiveProperty<bool> IsSaving { get; }
        
        bool IsNewGame();
        bool IsSaveStored();
        void RequestNewGame();
        void RequestLoading();
        void InjectSave(GameState state);
        UniTask SaveState(GameState state);
        UniTask<GameState> LoadState();
        void ForceSaveState(GameState state);
    }
}
