/*
 * Loads custom game layouts from a JSON save in the active profile folder, using an empty state
 * when the file is missing or loads as null. It then repairs the state and writes a save if none
 * exists yet. Loading waits on the meta state service through the dependency list, and the repair
 * step reads that service's content. Callers save one layout through SaveLayout, which stamps and
 * names it and then rewrites the whole file.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs.CustomGame;
using Rendania.Model.State.CustomGames;
using Rendania.Services;

namespace Rendania.Services
{
    public class CustomGamesService : MetaService, ICustomGamesService
    {
        public const string SaveFileName = "CustomGamesLayout.save";

        private CustomGamesState state;
        public CustomGamesState State => state;

        protected override async UniTask OnLoading()
        {
            state = await PrepareState();
            // FixState reads the state field, so it must run after the awaited assignment above.
            // Its result replaces the field and can be a brand-new state if the repair threw.
            state = FixState();
            EnsureSave();
        }

        protected override IService[] GetDependencies() => new IService[] { MetaStateService };

        private async UniTask<CustomGamesState> PrepareState()
        {
            if (!IsSaveStored())
                return CreateNewState();

            return await LoadState();
        }

        private async UniTask<CustomGamesState> LoadState()
        {
            return await SavesIOService.Get<CustomGamesState>(GetSavePath(), Texts.SaveFiles.CustomGamesLayoutsNameKey)
                   ?? CreateNewState();
        }

        private CustomGamesState FixState()
        {
            return new CustomGamesStateFixer(state)
                   .Fix();
        }

        private CustomGamesState CreateNewState()
        {
            return new CustomGamesState();
        }

        private bool IsSaveStored() => File.Exists(GetSavePath());

        private void EnsureSave()
        {
            if (!IsSaveStored())
                SaveState();
        }

        public void SaveState()
        {
            JsonIO.SaveToFile(state, GetSavePath(), 3);
            Log.Info("[GS] Custom Games Layouts save completed!");
        }

        private string GetSavePath()
        {
            return Path.Combine(ProfilesService.GetFolderPath(), SaveFileName);
        }

        public void SaveLayout(CustomGameLayout layout)
        {
            layout.lastChange = TimeService.Time;
            // An unnamed layout is named after its list position; for example, the third layout
            // becomes "2". IndexOf returns -1 for a layout that is not in the list.
            if (layout.name.IsNone())
                layout.name = state.layouts.IndexOf(layout).ToString();
            SaveState();
        }
    }
}
