/*
 * Full tooltip for a seal field. It shows the name, a fixed description, difficulty, minimum
 * fragments, rewards as a percentage, the years-per-cycle consequence and a completed marker. A
 * seal counts as completed when any seal has been won and this seal's difficulty index is not
 * above that of the highest seal won. Completion changes both the marker and the years figure.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class WorldFieldSealTooltip : Tooltip, IWorldObject
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text diffText;
        [SerializeField] private TMP_Text fragmentsText;
        [SerializeField] private TMP_Text rewardsText;
        [SerializeField] private TMP_Text cycleText;
        [SerializeField] private GameObject completedMarker;

        private WorldSealModel seal;

        public void Show(RectTransform target, WorldSealModel seal, TooltipSettings settings)
        {
            this.seal = seal;

            SetUpTexts();
            SetUpCompletedMarker();
            AnimateShow(target, settings);
        }

        private void SetUpTexts()
        {
            nameText.text = seal.displayName.Text;
            descText.text = GetText("WorldUI_FieldTooltip_SealDesc");
            diffText.text = GetText("WorldUI_FieldTooltip_Seal_Diff", seal.difficulty.GetDisplayName());
            fragmentsText.text = GetMinFragmentsText();
            rewardsText.text = GetText("WorldUI_FieldTooltip_Seal_Rewards", GetRewardsForSeal());
            cycleText.text = GetText("WorldUI_FieldPanel_ConsequenceDesc", GetBonusYearsPerCycleGain());
        }

        /// <summary>
        /// An uncompleted seal shows its bonus minus the bonus games per cycle already granted: a
        /// bonus of 5 with 3 already granted shows 2. A completed seal shows the full 5.
        /// </summary>
        private int GetBonusYearsPerCycleGain()
        {
            if (!IsCompleted())
                return seal.bonusYearsPerCycle - MB.WorldStateService.GetBonusGamesPerCycle();
            return seal.bonusYearsPerCycle;
        }

        private void SetUpCompletedMarker() => completedMarker.SetActive(IsCompleted());

        /// <summary>
        /// The first check short-circuits, so GetHighestWonSeal is called only once something has
        /// been won. With a highest won index of 2, seals at index 1 or 2 count as completed and
        /// index 3 does not.
        /// </summary>
        private bool IsCompleted() => WasAnySealEverCompleted() && !IsHigherSealThanHighestWon();

        private bool WasAnySealEverCompleted() => this.GetWorldSealsService().WasAnySealEverCompleted();

        private bool IsHigherSealThanHighestWon() => seal.difficulty.index > this.GetWorldSealsService().GetHighestWonSeal().difficulty.index;

        /// <summary>
        /// The multiplier is rounded to a percentage and formatted by TextsService.
        /// </summary>
        private string GetRewardsForSeal() => MB.TextsService.GetPercentage(seal.rewardsMultiplier.RoundToPerc(), false, false);

        /// <summary>
        /// Produces the minimum fragment count, the localized fragments word and an inline
        /// TextMeshPro sprite tag.
        /// </summary>
        public string GetMinFragmentsText() => $"{seal.minFragmentsToStart} {GetText(Texts.SealFragments)}  <sprite name=seal_fragments>";

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(nameText, out nameText, "Content/Header/Name");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            this.EnsureComponent(diffText, out diffText, "Content/Requirements/Diff");
            this.EnsureComponent(fragmentsText, out fragmentsText, "Content/Requirements/Fragments");
            this.EnsureComponent(rewardsText, out rewardsText, "Content/Rewards/Desc");
            this.EnsureComponent(cycleText, out cycleText, "Content/Consequences/Desc");
            EnsureComponent(completedMarker, out completedMarker, "Content/Consequences/CompletedMarker");
        }
    }
}
