/*
 * Seal-contract selector: shows one slot per world seal from settings, with a locked overlay until
 * the player has won a seal at or above the configured difficulty. On every enable, if the player
 * has never changed contracts, the list is cleared and refilled by InitialContractedSealsHelper,
 * so the defaults follow progress. Each slot gets SetUpSlots as its callback, so a single toggle
 * redraws all rows and their interactability tracks the new count.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class SealContractsPanel : WorldMB
    {
        [SerializeField] private GameObject lockedContent;
        [SerializeField] private SimpleTooltipRemoteTrigger trigger;
        [SerializeField] private List<SealContractSlot> slots;

        private void Start() => trigger.SetUp(GetTooltipDesc);

        private void OnEnable() => SetUp();

        private void SetUp()
        {
            // Order matters: the auto-reset has to finish before the slots read the contracted
            // list.
            CheckForProgress();
            SetUpSlots();
            SetUpLockedContent();
        }

        private void CheckForProgress()
        {
            if (!ShouldAutoProgress())
                return;
            MB.MetaStateService.Gameplay.contractedSeals.Clear();
            new InitialContractedSealsHelper().AddInitialSealContracts();
        }

        /// <summary>
        /// Reuses or creates a slot per seal index and hides any beyond the seal count. SetUpSlots
        /// is passed to each slot as its own refresh callback.
        /// </summary>
        private void SetUpSlots()
        {
            var index = 0;
            foreach (var seal in MB.Settings.worldSeals)
                this.GetOrCreate(slots, index++).SetUp(seal, SetUpSlots);
            this.HideRest(slots, index);
        }

        private void SetUpLockedContent() => lockedContent.SetActive(!AreContractsUnlocked());

        /// <summary>
        /// Returns early when nothing has been won, so GetHighestWonSeal is called only after a
        /// completion. Difficulty indices are compared: a highest won index of 2 against a required
        /// index of 3 stays locked, and 3 or more unlocks.
        /// </summary>
        private bool AreContractsUnlocked()
        {
            if (!WorldSealsService.WasAnySealEverCompleted())
                return false;
            return WorldSealsService.GetHighestWonSeal().difficulty.index >= MB.Settings.worldConfig.minSealToUnlockContracts.difficulty.index;
        }

        private string GetTooltipDesc()
        {
            if(!AreContractsUnlocked())
                return GetText("WorldUI_SealContracts_Tooltip_Blocked_Desc", MB.Settings.worldConfig.minSealToUnlockContracts.displayName);
            return GetText("WorldUI_SealContracts_Tooltip_Desc");
        }

        /// <summary>
        /// Once a slot toggle sets the flag, this returns false and the player's own selection is
        /// kept on later enables.
        /// </summary>
        private bool ShouldAutoProgress() => !MB.MetaStateService.Gameplay.everChangedContractedSeals;

        private void EditorSetUp()
        {
            EnsureComponent(lockedContent, out lockedContent, "Locked");
            this.EnsureComponent(trigger, out trigger, "Locked");
            this.EnsureArray(slots, out slots);
        }
    }
}
