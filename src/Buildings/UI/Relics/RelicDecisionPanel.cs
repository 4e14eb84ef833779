/*
 * Builds and keeps current the relic's decision list, work progress bar and remaining-time header.
 * SetUp stores the relic and the decision callback, fills the slots, rebuilds the layout, writes
 * progress and time, then shows the panel unless the relic's model sets hideRequirementsPanel.
 * Update repeats the slot, progress and time steps every frame but never the layout rebuild, so
 * the pooled slots are reused in place.
 */
using System;
using System.Collections.Generic;
using Rendania.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Relics
{
    public class RelicDecisionPanel : GameMB
    {
        [SerializeField] Slider progressBar;
        [SerializeField] TMP_Text progressText;
        [SerializeField] TMP_Text mainWorkingTimeText;
        [SerializeField] HorizontalLayout layout;
        /// <summary>
        /// Pool of decision slots; GetOrCreate grows it on demand and HideRest hides entries past
        /// the shown count.
        /// </summary>
        [SerializeField] List<RelicDecisionSlot> slots;

        Relic relic;
        /// <summary>
        /// Handed unchanged to every slot, which invokes it with its own decision index when
        /// clicked.
        /// </summary>
        Action<int> onDecisionChanged;

        RelicState State => relic.state;

        public void SetUp(Relic relic, Action<int> onDecisionChanged)
        {
            this.relic = relic;
            this.onDecisionChanged = onDecisionChanged;

            SetUpSlots();
            SetUpLayout();
            SetUpProgress();
            SetUpTimeText();
            SetActive(ShouldActivate());
        }

        /// <summary>
        /// Once the investigation is finished only the chosen decision is shown, and it takes slot
        /// 0 because shown counts only the shown slots.
        /// </summary>
        void SetUpSlots()
        {
            int index = 0;
            int shown = 0;
            // index follows the position in the difficulty's decision list, so a slot always
            // receives its real decision index even when earlier decisions were skipped.
            foreach (RelicDecision item in relic.Difficulty.decisions)
            {
                if (!ShouldShowDecision(index))
                {
                    index++;
                    continue;
                }

                GetOrCreate(slots, shown).SetUp(relic, item, index, onDecisionChanged);
                shown++;
                index++;
            }

            HideRest(slots, shown);
        }

        /// <summary>
        /// Compares the given decision index with the chosen one; every decision is shown while the
        /// investigation is running.
        /// </summary>
        bool ShouldShowDecision(int index) => !relic.IsInvestigationFinished() || relic.state.decisionIndex == index;

        void SetUpLayout()
        {
            layout.Rebuild(slots);
        }

        void SetUpProgress()
        {
            progressBar.value = State.workProgress;
            progressText.text = MB.TextsService.GetPercentage(State.workProgress.RoundToPerc());
        }

        void SetUpTimeText()
        {
            // Uses the work time for the current worker count when anyone works, otherwise the
            // full work time, then scales it by the unfinished fraction. Example: 200 s with 2
            // workers and workProgress 0.25 gives 150 s left.
            float left = (
                    relic.CountWorkers() > 0
                        ? relic.GetWorkTimeWith(relic.CountWorkers())
                        : relic.GetFullWorkTime()
                )
                * (1f - relic.state.workProgress);
            mainWorkingTimeText.text = GetText(
                "GameUI_RelicPanel_Requirements_TimeHeader",
                MB.RichTextService.GetMinSecTimer(left)
            );
        }

        void Update()
        {
            // Slots are set up again each frame so checkmarks, picked goods and lock state follow
            // the relic state.
            SetUpSlots();
            SetUpProgress();
            SetUpTimeText();
        }

        bool ShouldActivate() => !relic.model.hideRequirementsPanel;

        void EditorSetUp()
        {
            EnsureComponent(progressBar, out progressBar, path: "ProgressBar");
            EnsureComponent(progressText, out progressText, path: "ProgressBar/ProgressText");
            EnsureComponent(mainWorkingTimeText, out mainWorkingTimeText, path: "Time");
            EnsureArray(slots, out slots);
        }
    }
}
