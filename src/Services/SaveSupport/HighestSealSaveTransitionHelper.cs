/*
 * Runs a one-time save upgrade where an older save chooses between starting from the first world
 * seal and carrying over a seal that matches its highest won difficulty. CheckForTransition
 * returns at once for saves already flagged as done. It flags saves whose highest won difficulty
 * is below 3 without asking. Otherwise it publishes a two-option decision through the shared
 * reactive property, awaits the decision's completion source, applies the chosen option and then
 * clears the property.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.Services.SaveSupport
{
    public class HighestSealSaveTransitionHelper : Serviceable
    {
        /// <summary>
        /// Saves whose highest won difficulty is below this value are treated as fresh, so they are
        /// never offered a choice.
        /// </summary>
        private const int minDifficultyToPerformTransition = 3;

        private readonly ReactiveProperty<SaveUpgradeDecision> saveUpgradeTask;
        

        public HighestSealSaveTransitionHelper(ReactiveProperty<SaveUpgradeDecision> saveUpgradeTask)
        {
            this.saveUpgradeTask = saveUpgradeTask;
        }


        public async UniTask CheckForTransition()
        {
            if (WasCompleted()) return;
            if (IsFreshSave())
            {
                MarkAsCompleted();
                return;
            }

            // Publishing the decision is what lets observers of the property show it; the await
            // below resumes only once something completes the decision's task with an option.
            saveUpgradeTask.Value = CreateDecision();
            SaveUpgradeOption option = await saveUpgradeTask.Value.task.Task;
            // This must run before the property is cleared, because AdjustToDecision looks the
            // option up in the published decision's options array.
            AdjustToDecision(option);
            saveUpgradeTask.Value = null;
        }


        private SaveUpgradeDecision CreateDecision()
        {
            return new SaveUpgradeDecision
            {
                header = GetText("HighestSealSaveUpgradePopup_Header"),
                description = GetText("HighestSealSaveUpgradePopup_Desc"), task = new UniTaskCompletionSource<SaveUpgradeOption>(),
                options = CreateOptions()
            };
        }


        private SaveUpgradeOption[] CreateOptions()
        {
            return new[]
            {
                new SaveUpgradeOption
                {
                    buttonText = GetText("HighestSealSaveUpgradePopup_StartFresh", GetFreshSeal().difficulty.GetDisplayName())
                },
                new SaveUpgradeOption
                {
                    buttonText = GetText("HighestSealSaveUpgradePopup_Transfer", GetTransferSeal().difficulty.GetDisplayName())
                },
            };
        }


        private Rendania.Model.WorldSealModel GetFreshSeal()
        {
            return Settings.worldSeals.First();
        }


        private Rendania.Model.WorldSealModel GetTransferSeal()
        {
            // Searches downward from the second-to-last seal for the first whose difficulty index
            // does not exceed the highest won difficulty. E.g. with seal indices 2, 4, 6, 8 and
            // highest won 5, it checks 6, then returns the seal with 4. With fewer than two seals,
            // or none low enough, it falls back to the first seal.
            for (int i = Settings.worldSeals.Length - 2; i >= 0; i--)
            {
                if (Settings.worldSeals[i].difficulty.index <= GetHighestWonDifficulty()) return Settings.worldSeals[i];
            }

            return GetFreshSeal();
        }


        private void AdjustToDecision(SaveUpgradeOption option)
        {
            // Indices 0 and 1 follow the order built in CreateOptions; an option missing from that
            // array gives -1 and reaches the default branch.
            int index = System.Array.IndexOf(saveUpgradeTask.Value.options, option);
            switch (index)
            {
                case 0: // start fresh
                    MarkAsCompleted();
                    break;
                case 1: // transfer highest
                    TransferDifficulty();
                    MarkAsCompleted();
                    break;

                default:
                    throw new System.NotImplementedException($"Can't make upgrade decision for option {option.buttonText} with index {index}");
            }
        }


        private void TransferDifficulty()
        {
            MetaStateService.Stats.highestWonSeal = GetTransferSeal().Name;
        }


        private bool IsFreshSave()
        {
            return GetHighestWonDifficulty() < minDifficultyToPerformTransition;
        }


        private void MarkAsCompleted()
        {
            MetaStateService.SavesSupport.highestSealTransitionCompleted = true;
        }


        private bool WasCompleted()
        {
            return MetaStateService.SavesSupport.highestSealTransitionCompleted;
        }


        private static int GetHighestWonDifficulty()
        {
            return MetaStateService.Stats.highestWonDifficulty;
        }
    }
}
